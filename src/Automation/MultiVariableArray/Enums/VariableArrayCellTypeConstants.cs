namespace torneTec.Common.Automation.Enums
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Cell types of the variable array instrument as automation reports them. The value cell types
    /// are numbered as the instrument's ValueCellTypes; a selection box is reported as alphanumeric
    /// input.
    /// </summary>
    [ComVisible(true)]
    public enum VariableArrayCellTypeConstants
    {
        /// <summary>
        /// Alphanumeric input cell.
        /// </summary>
        vactAlphanumericInput = 0,

        /// <summary>
        /// Bitfield cell.
        /// </summary>
        vactBitfield = 1,

        /// <summary>
        /// Multi-state LED cell.
        /// </summary>
        vactLED = 2,

        /// <summary>
        /// Bar cell.
        /// </summary>
        vactBar = 3,

        /// <summary>
        /// Slider cell.
        /// </summary>
        vactSlider = 4,

        /// <summary>
        /// Check button cell.
        /// </summary>
        vactCheckButton = 5,

        /// <summary>
        /// Push button cell.
        /// </summary>
        vactPushButton = 6,

        /// <summary>
        /// On/off button cell.
        /// </summary>
        vactOnOffButton = 7,

        /// <summary>
        /// Display cell.
        /// </summary>
        vactDisplay = 9,

        /// <summary>
        /// Indicator cell.
        /// </summary>
        vactIndicator = 10,

        /// <summary>
        /// Min/max cell.
        /// </summary>
        vactMinMax = 11,

        /// <summary>
        /// Range check cell.
        /// </summary>
        vactRangeCheck = 12,
    }
}
