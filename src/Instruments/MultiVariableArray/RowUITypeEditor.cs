/*
 * Opens a modal configuration dialog when a property grid edits rows. With one selected object,
 * the dialog lists that instrument's rows. With several, it lists one entry per instrument, whose
 * sub-elements are that instrument's rows. EditValue always returns null rather than a new value.
 */
using System;
using System.Drawing.Design;
using System.Linq;

using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.PropertyGrid.Dialogs;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    internal class RowUITypeEditor : UITypeEditor {
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            // A dialog opens only when context.Instance is an object array; a null context or any
            // other instance opens none.
            var instances = (context == null ? null : context.Instance) as object[];
            if (instances != null) {
                var dialog = new ConfigurationDialog {
                    Caption = Resources.VARIABLEARRAY_DISPLAYNAME_ROWCOLLECTION
                };

                if (instances.Length == 1) {
                    // ein variablearray instrument selektiert, aber auch nur ein variablearray instrument im umgebenenden container

                    var variableArray = instances[0] as VariableArrayInstrument;
                    // If the single object is not a VariableArrayInstrument, Items is left unset
                    // and the dialog is still shown.
                    if (variableArray != null) {
                        dialog.Items = new RowCollectionConfigurationDescriptor(variableArray.Rows);
                    }
                } else {
                    // mehrere variablearray instrumente selektiert

                    dialog.Items = new ConfigurationCollectionDescriptor(
                        instances.Select(i => new VariableArrayConfigurationDescriptor(i as VariableArrayInstrument))
                    );
                }

                // ShowDialog blocks until the dialog closes; its result is not read.
                dialog.ShowDialog();
            }

            return null;
        }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }
    }

}
