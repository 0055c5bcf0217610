// Stand-in for the host framework: the property grid's editor for a collection. It opens the
// generic ConfigurationDialog over the descriptor that the collection's type names with
// ConfigurationCollectionDescriptorAttribute.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace torneTec.Visualization.PropertyGrid.Dialogs
{
    public class CollectionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// The dialog over the collection: its items are those of the descriptor that the
        /// collection's type names (created with the collection), or of a plain descriptor.
        /// </summary>
        public ConfigurationDialog CreateDialog(object collection, string caption)
        {
            var attribute = collection?.GetType().GetCustomAttributes(typeof(ConfigurationCollectionDescriptorAttribute), true).OfType<ConfigurationCollectionDescriptorAttribute>().FirstOrDefault();
            var items = attribute != null
                ? (ConfigurationCollectionDescriptor)Activator.CreateInstance(attribute.DescriptorType, collection)
                : new ConfigurationCollectionDescriptor(collection as System.Collections.IEnumerable);
            return new ConfigurationDialog(caption) { Items = items };
        }

        /// <summary>Edits the collection in place in the modal dialog; the value stays the same collection.</summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dialog = CreateDialog(value, context?.PropertyDescriptor?.DisplayName))
            {
                dialog.ShowDialog();
            }
            return value;
        }
    }
}
