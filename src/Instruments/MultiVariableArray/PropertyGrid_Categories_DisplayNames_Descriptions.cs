/*
 * Declares three sealed attributes for properties of the variable array that supply a localized
 * category, description or display name from the instrument's resource set, identified by its full
 * resource name. Each attribute passes the same resource set and the "VariableArray" name to its
 * base attribute from the property grid library.
 */
using System;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public sealed class VariableArrayCategoryAttribute : LocalizableCategoryAttribute
    {
        /// <summary>
        /// The sort order is passed on to the base category attribute together with the resource
        /// key.
        /// </summary>
        public VariableArrayCategoryAttribute(string resourceKey, int sortOrder)
            : base(resourceKey, "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", "VariableArray", sortOrder)
        {
        }
    }

    [AttributeUsage(System.AttributeTargets.Property)]
    public sealed class VariableArrayDescriptionAttribute : LocalizableDescriptionAttribute
    {
        public VariableArrayDescriptionAttribute(string resourceKey)
            : base(resourceKey, "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", "VariableArray")
        {
        }
    }

    [AttributeUsage(System.AttributeTargets.Property)]
    public sealed class VariableArrayDisplayNameAttribute : LocalizableDisplayNameAttribute
    {
        public VariableArrayDisplayNameAttribute(string resourceKey)
            : base(resourceKey, "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", "VariableArray")
        {
        }
    }
}
