using System.Collections;
using System.ComponentModel;

namespace torneTec.Visualization.Instruments.MultiVariableArray;
/// <summary>Provides special property filtering for the <see cref="VariableArrayInstrument"/> type.</summary>
public class VariableArrayTypeConverter : InstrumentRootConverter
{
    /// <summary>Gets the instrument's properties, filtering in or out some properties depending on their values and the current context.</summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that contains
    /// the context information. This provides information to the standard converter about
    /// the environment.</param>
    /// <param name="value">The actual instrument.</param>
    /// <param name="attributes">An array of <see cref="System.Attribute"/> objects that
    /// describe the properties.</param>
    /// <returns>A new <see cref="PropertyDescriptorCollection"/> with all those properties
    /// filtered out that were empty values or lists.</returns>
    /// <remarks>Since TypeConverters are <b>not</b> thread safe you must not do any threading - or better don't use threads at all.</remarks>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
        // Properties are collected into a new list because a PropertyDescriptorCollection built
        // this way is read-only once created.
        List<PropertyDescriptor> filteredProperties = [];
        // A null base result yields an empty collection rather than null.
        PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
        if (properties is not null)
        {
            foreach (PropertyDescriptor property in properties)
            {
                switch (property.Name)
                {
                    // Selection lists are shown only when they hold at least one item, so an empty
                    // selection hides the property.
                    case "SelectedRows":
                    case "SelectedVariableManager":
                        if (property.GetValue(value) is IEnumerable enumerable && enumerable.Cast<object>().Any())
                        {
                            filteredProperties.Add(property);
                        }

                        break;
                    case "SelectedCells":
                        // The property is kept as soon as one cell that is not an IndicatorCell is
                        // found; a selection made only of indicator cells hides it.
                        if (property.GetValue(value) is IEnumerable cells)
                        {
                            foreach (object cell in cells)
                            {
                                // filter out IndicatorCell objects
                                if (cell is not IndicatorCell)
                                {
                                    filteredProperties.Add(property);
                                    break;
                                }
                            }
                        }

                        break;
                    // The selected column is shown only while one is selected.
                    case "SelectedColumn":
                        if (property.GetValue(value) is not null)
                        {
                            filteredProperties.Add(property);
                        }

                        break;
                    // Every property not named above passes through unchanged.
                    default:
                        filteredProperties.Add(property);
                        break;
                }
            }
        }

        return new PropertyDescriptorCollection(filteredProperties.ToArray());
    }
}
