// Stand-in for the host framework: enums of the variable access library.
namespace torneTec.Common.VariableAccessLib
{
    /// <summary>
    /// The kind of a variable. Each variable has exactly one kind; vcInvalid (0) marks a node
    /// that is no connectable leaf.
    /// </summary>
    public enum VaVariableCharacteristicsConstants
    {
        vcInvalid = 0,
        vcNumericalVariable = 1,
        vcBitVariable = 2,
        vcElement = 3,
        vcString = 4,
        vcEnumeration = 5,
        vcEnumerator = 6,
        vcList = 7,
        vcAxisVector = 8,
        vcStructureFuncClass = 9,
        vcBus = 10,
        vcArrayOfStructure = 11,
        vcStructureArray = 12,
        vcStructureElement = 13,
        vcMask = 14,
        /// <summary>A variable that can only be read (a measurement-only signal).</summary>
        vcReadable = 15,
        vcWriteable = 16,
        vcMeasurable = 17,
    }

    /// <summary>The kind of conversion between source and converted value.</summary>
    public enum VaVariableConversionTypeConstants
    {
        Unknown = 0,
        VA_RAW_CONVERSION = 1,
        VA_VC_OBJECT_CONVERSION = 2,
        VA_PHYS_VALUE_AS_BIT = 3,
        VA_PHYS_VALUE_TO_BITPATTERN = 4,
        VaEnumerationConversion = 5,
        VaBitfieldConversion = 6,
        MultiVarCalibration = 7,
    }

    public enum VaVariableAccessType
    {
        ReadValue = 0,
        WriteValue = 1,
    }

    public enum VaRefPageStatusConstants
    {
        Inactive = 0,
        Active = 1,
    }

    public enum PageDisplayMode
    {
        WorkingPage = 0,
        ForcedReferencePage = 1,
    }

    public enum ConnectionImportType
    {
        Dynamic = 0,
        Keys = 1,
    }

    public enum ConnectionModificationType
    {
        SetName = 0,
        SetNames = 1,
        MultiWrite = 2,
    }
}
