/*
 * Represents one VariableArrayInstrument as a node in the generic configuration dialog, showing
 * the instrument's name with a shared image. Its rows appear as sub-elements through a
 * RowCollectionConfigurationDescriptor that is built anew on each read of SubElements.
 */
using System.Drawing;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    /// <summary>
    /// Provides a representation of a <see cref="VariableArrayInstrument"/> when using
    /// the generic dialog <see cref="torneTec.Visualization.PropertyGrid.Dialogs.ConfigurationDialog"/>.
    /// </summary>
    public class VariableArrayConfigurationDescriptor : ConfigurationDescriptor {
        /// <summary>
        /// The base receives null. The instrument is kept in a private property instead, which Text
        /// and SubElements read.
        /// </summary>
        public VariableArrayConfigurationDescriptor(VariableArrayInstrument instrument)
            : base(null) {
            this.VariableArrayInstrument = instrument;
        }

        #region ConfigurationDescriptor members
        private static readonly Image VariableArrayImage = Resources.VariableArray;

        public override Image Image {
            get {
                return VariableArrayImage;
            }
        }

        public override ConfigurationCollectionDescriptor SubElements {
            get {
                // Each read returns a new descriptor over the same Rows collection.
                return new RowCollectionConfigurationDescriptor(this.VariableArrayInstrument.Rows);
            }
        }

        public override string Text {
            get {
                return this.VariableArrayInstrument.Name;
            }
        }
        #endregion

        private VariableArrayInstrument VariableArrayInstrument { get; }
    }
}
