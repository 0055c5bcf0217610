// Stand-in for the host framework: descriptors through which the generic ConfigurationDialog
// shows, adds, deletes and moves the elements of a collection.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>One element shown in a ConfigurationDialog: its text, image and configurable instance.</summary>
    public abstract class ConfigurationDescriptor
    {
        protected ConfigurationDescriptor(object instance)
        {
            Instance = instance;
        }

        /// <summary>The object shown in the dialog's property grid when the element is selected.</summary>
        public object Instance { get; }

        public virtual string Text => Instance?.ToString() ?? string.Empty;

        public virtual Image Image => null;

        /// <summary>Child elements shown below this one, or null.</summary>
        public virtual ConfigurationCollectionDescriptor SubElements => null;

        public virtual bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public virtual void PaintValue(PaintValueEventArgs e)
        {
        }

        public override string ToString() => Text;
    }

    /// <summary>Information about the element to add, given to ConfigurationCollectionDescriptor.Add.</summary>
    public class ConfigurationCollectionAddElementInfo
    {
        public ConfigurationCollectionAddElementInfo(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// A collection shown in a ConfigurationDialog. By itself it lists the ConfigurationDescriptor
    /// items of the collection it wraps and supports no editing; derived classes add that.
    /// </summary>
    public class ConfigurationCollectionDescriptor
    {
        public ConfigurationCollectionDescriptor(IEnumerable collection)
        {
            Instance = collection;
        }

        /// <summary>The wrapped collection.</summary>
        public object Instance { get; }

        /// <summary>What the dialog's add action adds (set by SetAddItemInfo), or null.</summary>
        public ConfigurationCollectionAddElementInfo AddItemInfo { get; private set; }

        /// <summary>The collection's items: descriptors as they are, other items in the descriptor their type names.</summary>
        public virtual IEnumerable<ConfigurationDescriptor> Items => (Instance as IEnumerable)?.Cast<object>().Select(ToDescriptor).Where(d => d != null) ?? Enumerable.Empty<ConfigurationDescriptor>();

        private static ConfigurationDescriptor ToDescriptor(object item)
        {
            if (item is ConfigurationDescriptor descriptor)
            {
                return descriptor;
            }
            var attribute = item?.GetType().GetCustomAttributes(typeof(ConfigurationDescriptorAttribute), true).OfType<ConfigurationDescriptorAttribute>().FirstOrDefault();
            return attribute == null ? null : (ConfigurationDescriptor)System.Activator.CreateInstance(attribute.DescriptorType, item);
        }

        protected void SetAddItemInfo(string text)
        {
            AddItemInfo = new ConfigurationCollectionAddElementInfo(text);
        }

        public virtual bool IsAddSupported()
        {
            return false;
        }

        public virtual bool IsDeletingSupported(ConfigurationDescriptor descriptor)
        {
            return false;
        }

        public virtual bool IsMoveUpSupported(ConfigurationDescriptor descriptor)
        {
            return false;
        }

        public virtual bool IsMoveDownSupported(ConfigurationDescriptor descriptor)
        {
            return false;
        }

        public virtual void Add(ConfigurationCollectionAddElementInfo info)
        {
        }

        public virtual void BeginDeleteSelectedItems()
        {
        }

        public virtual void Delete(ConfigurationDescriptor descriptor)
        {
        }

        public virtual void EndDeleteSelectedItems()
        {
        }

        public virtual void MoveUp(ConfigurationDescriptor descriptor)
        {
        }

        public virtual void MoveDown(ConfigurationDescriptor descriptor)
        {
        }
    }
}
