namespace torneTec.Visualization.Automation
{
    /// <summary>
    /// Events of the variable array instrument for automation clients.
    /// </summary>
    public interface IViVariableArrayInstrumentsEvents
    {
        #region Events

        /// <summary>
        /// Occurs before the value of a row is changed.
        /// </summary>
        event IVariableArrayInstrumentsEvents_BeginValueChange_EventHandler BeginValueChange;

        /// <summary>
        /// Occurs after a value change of a row is finished.
        /// </summary>
        event IVariableArrayInstrumentsEvents_EndValueChange_EventHandler EndValueChange;

        /// <summary>
        /// Occurs when the value of a row exceeds its range.
        /// </summary>
        event IVariableArrayInstrumentsEvents_RangeExceeded_EventHandler RangeExceeded;

        /// <summary>
        /// Occurs when the selection state of a row changed.
        /// </summary>
        event IVariableArrayInstrumentsEvents_RowSelectionStateChanged_EventHandler RowSelectionStateChanged;

        /// <summary>
        /// Occurs when the value of a row changed.
        /// </summary>
        event IVariableArrayInstrumentsEvents_ValueChanged_EventHandler ValueChanged;

        #endregion Events
    }
}
