/*
 * Wraps a VariableRow so that a property grid shows it as an expandable selected-row entry, next
 * to the row's variable-manager property access. Display name, description, category and help ID
 * come from attributes. Equality and hashing follow the wrapped row, so two wrappers of one row
 * count as equal.
 */
using System;
using System.ComponentModel;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    /// <summary>
    /// Represents a <see cref="Row"/> object in a <see cref="torneTec.Visualization.PropertyGrid.ConfigurationCollectionDescriptor"/>
    /// derived object.
    /// </summary>
    public class RowConfigurationItem {
        public RowConfigurationItem(VariableRow row) {
            this.Row = row;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SELECTED_ROW")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SELECTED_ROW")]
        [VariableArrayCategory("VARIABLEARRAY_CATEGORY_SELECTED_ROW", 110)]
        [HelpID(503460935)]
        public VariableRow Row { get; }

        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_VARIABLES")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_VARIABLES")]
        [VariableArrayCategory("VARIABLEARRAY_CATEGORY_VARIABLES", 130)]
        [HelpID(503460936)]
        public VariableManagerPropertyAccess VariableManagerPropertyAccess {
            get {
                // Read through the row on each access, never stored.
                return this.Row.VariableManager.VariableManagerPropertyAccess;
            }
        }

        public override bool Equals(object obj) {
            // An argument that is not a wrapper falls back to reference equality. For example,
            // comparing with the bare row returns false.
            return (obj as RowConfigurationItem)?.Row.Equals(this.Row) ?? base.Equals(obj);
        }

        public override int GetHashCode() {
            return this.Row.GetHashCode();
        }
    }
}
