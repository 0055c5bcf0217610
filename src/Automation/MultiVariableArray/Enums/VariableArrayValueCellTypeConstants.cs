namespace torneTec.Common.Automation.Enums
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Types a value cell of the variable array instrument can be changed to through automation.
    /// They are numbered as the instrument's ValueCellTypes.
    /// </summary>
    [ComVisible(true)]
    public enum VariableArrayValueCellTypeConstants
    {
        /// <summary>
        /// Alphanumeric input cell.
        /// </summary>
        vavcAlphanumericInput = 0,

        /// <summary>
        /// Bitfield cell.
        /// </summary>
        vavcBitfield = 1,

        /// <summary>
        /// Multi-state LED cell.
        /// </summary>
        vavcLED = 2,

        /// <summary>
        /// Bar cell.
        /// </summary>
        vavcBar = 3,

        /// <summary>
        /// Slider cell.
        /// </summary>
        vavcSlider = 4,

        /// <summary>
        /// Check button cell.
        /// </summary>
        vavcCheckButton = 5,

        /// <summary>
        /// Push button cell.
        /// </summary>
        vavcPushButton = 6,

        /// <summary>
        /// On/off button cell.
        /// </summary>
        vavcOnOffButton = 7,

        /// <summary>
        /// Display cell.
        /// </summary>
        vavcDisplay = 9,
    }
}
