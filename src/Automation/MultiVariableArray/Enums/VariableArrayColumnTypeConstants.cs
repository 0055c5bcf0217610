namespace torneTec.Common.Automation.Enums
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Column types of the variable array instrument as automation reports and adds them. They are
    /// numbered as the instrument's ColumnTypes, so zero is none of them.
    /// </summary>
    [ComVisible(true)]
    public enum VariableArrayColumnTypeConstants
    {
        /// <summary>
        /// Column of value cells.
        /// </summary>
        ValueCell = 1,

        /// <summary>
        /// Column of indicator cells.
        /// </summary>
        IndicatorCell = 2,

        /// <summary>
        /// Column of label cells.
        /// </summary>
        LabelCell = 3,

        /// <summary>
        /// Column of min/max cells.
        /// </summary>
        MinMaxCell = 4,

        /// <summary>
        /// Column of range check cells.
        /// </summary>
        RangeCheckCell = 5,
    }
}
