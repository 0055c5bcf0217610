// Stand-in for the host framework: the attributes by which the host's property grid orders,
// binds, edits and paints the properties of an object.
using System;
using System.Reflection;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>Position of a property within its category (lower first).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int sortOrder)
        {
            SortOrder = sortOrder;
        }

        public int SortOrder { get; }
    }

    /// <summary>The property applies only while the named "use custom" switch property is on.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UseCustomSettingsAttribute : Attribute
    {
        public UseCustomSettingsAttribute(string switchPropertyName)
        {
            SwitchPropertyName = switchPropertyName;
        }

        public string SwitchPropertyName { get; }
    }

    /// <summary>The property applies only while the named "use global" switch property is off.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UseGlobalSettingsAttribute : Attribute
    {
        public UseGlobalSettingsAttribute(string switchPropertyName)
        {
            SwitchPropertyName = switchPropertyName;
        }

        public string SwitchPropertyName { get; }
    }

    /// <summary>The property is editable while the named bool member equals the given value.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string memberName, bool enabledValue)
        {
            MemberName = memberName;
            EnabledValue = enabledValue;
        }

        public string MemberName { get; }

        public bool EnabledValue { get; }

        /// <summary>True while the component's named member equals EnabledValue, as the property grid asks it.</summary>
        public bool IsEnabled(object component)
        {
            var member = component?.GetType().GetProperty(MemberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return member != null && Equals(member.GetValue(component), EnabledValue);
        }
    }

    /// <summary>The property is shown in the host's extended property grid.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ExtendedPropertyGridAttribute : Attribute
    {
    }

    /// <summary>Properties with the same id are kept in step across the selected objects.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertySynchronizationAttribute : Attribute
    {
        public PropertySynchronizationAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }
    }

    /// <summary>Identifies a property across types for merging in a multi-selection.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertyIdentifierAttribute : Attribute
    {
        public PropertyIdentifierAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }
    }

    /// <summary>An enumeration property whose values are merged over a multi-selection.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class MergeableEnumerationAttribute : Attribute
    {
    }

    /// <summary>Unit text shown beside the value.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UnitAttribute : Attribute
    {
        public UnitAttribute(string unit)
        {
            Unit = unit;
        }

        public string Unit { get; }
    }

    /// <summary>A colour property whose editor offers the alpha channel.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class AlphaChannelSupportedAttribute : Attribute
    {
    }

    /// <summary>The grid cell of the property is painted by the given cell type.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class OwnerDrawCellAttribute : Attribute
    {
        public OwnerDrawCellAttribute(Type cellType)
        {
            CellType = cellType;
        }

        public Type CellType { get; }
    }

    /// <summary>The grid cell of the property is edited by the given control type.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class EditControlCellAttribute : Attribute
    {
        public EditControlCellAttribute(Type controlType)
        {
            ControlType = controlType;
        }

        public Type ControlType { get; }
    }

    /// <summary>Default column width of the property when shown in a table.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TableCellDefaultWidthAttribute : Attribute
    {
        public TableCellDefaultWidthAttribute(int width)
        {
            Width = width;
        }

        public int Width { get; }
    }

    /// <summary>Names the ConfigurationDescriptor type that shows the class in a ConfigurationDialog.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ConfigurationDescriptorAttribute : Attribute
    {
        public ConfigurationDescriptorAttribute(Type descriptorType)
        {
            DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; }
    }

    /// <summary>Names the ConfigurationCollectionDescriptor type that shows the collection in a ConfigurationDialog.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ConfigurationCollectionDescriptorAttribute : Attribute
    {
        public ConfigurationCollectionDescriptorAttribute(Type descriptorType)
        {
            DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; }
    }
}
