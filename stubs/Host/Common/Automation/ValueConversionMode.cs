// Stand-in for the host framework: the value conversion mode of a variable adapter.
namespace torneTec.Common.Automation
{
    /// <summary>
    /// Which value a variable shows and writes: the raw source value, or the value converted by the
    /// variable's conversion (scaling, enumeration/bitfield text, bit conversions).
    /// </summary>
    public enum ValueConversionMode
    {
        Source = 0,
        Converted = 1,
    }
}
