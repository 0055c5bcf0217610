// Stand-in for the host framework: the type converter that lists an instrument's properties in the property grid.
using System;
using System.ComponentModel;

namespace torneTec.Visualization.Instruments
{
    public class InstrumentRootConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The browsable properties of the instrument, as the property grid shows them.
            return TypeDescriptor.GetProperties(value, attributes ?? new Attribute[] { BrowsableAttribute.Yes }, true);
        }
    }
}
