// Stand-in for the host framework: the attributes that describe an instrument type to the host.
using System;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Instruments
{
    public enum DSTEnumSupportedDataType
    {
        PropertyTexts,
        HeaderTexts,
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class InstrumentAttributesAttribute : Attribute
    {
        public InstrumentAttributesAttribute(Type instrumentType)
        {
            this.InstrumentType = instrumentType;
        }

        public Type InstrumentType { get; }

        public bool NeedsOwnLayout { get; set; }

        public int DefaultPositionX { get; set; }

        public int DefaultPositionY { get; set; }

        public Type RequiredArrayInstrument { get; set; }

        public bool SupportsBitVariables { get; set; }

        public bool SupportsIncrements { get; set; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        public int MaxConnections { get; set; }

        public bool Hidden { get; set; }

        public int DefaultWidth { get; set; }

        public int DefaultHeight { get; set; }

        public Type Icon { get; set; }

        public string Name { get; set; }

        public string DisplayNameResourceKey { get; set; }

        public string DescriptionResourceKey { get; set; }

        public string UniqName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class SupportedDataTypeAttribute : Attribute
    {
        public SupportedDataTypeAttribute(params DSTEnumSupportedDataType[] dataTypes)
        {
            this.DataTypes = dataTypes;
        }

        public DSTEnumSupportedDataType[] DataTypes { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class VariableCharacteristicAttribute : Attribute
    {
        public VariableCharacteristicAttribute(params VaVariableCharacteristicsConstants[] characteristics)
        {
            this.Characteristics = characteristics;
        }

        public VaVariableCharacteristicsConstants[] Characteristics { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class SupportedDisplayFormatsAttribute : Attribute
    {
        public SupportedDisplayFormatsAttribute(bool source, bool converted, bool text)
        {
            this.Source = source;
            this.Converted = converted;
            this.Text = text;
        }

        public bool Source { get; }

        public bool Converted { get; }

        public bool Text { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class InstrumentSupportsConvertedAttribute : Attribute
    {
        public bool SupportsConverted { get; set; }

        public bool SupportsConvertedForVerbalConversion { get; set; }

        public bool SupportsConvertedForMultiConversion { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ConversionTableSupportAttribute : Attribute
    {
        public bool SupportsSortedRepresentation { get; set; }
    }
}
