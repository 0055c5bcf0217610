namespace torneTec.Visualization.Automation
{
    /// <summary>
    /// Handles <see cref="IViVariableArrayInstrumentsEvents.BeginValueChange"/>.
    /// </summary>
    /// <param name="instrument">The instrument that raised the event.</param>
    /// <param name="row">The row whose value is about to change.</param>
    public delegate void IVariableArrayInstrumentsEvents_BeginValueChange_EventHandler(IViVariableArrayInstrument instrument, IViRow row);

    /// <summary>
    /// Handles <see cref="IViVariableArrayInstrumentsEvents.ValueChanged"/>.
    /// </summary>
    /// <param name="instrument">The instrument that raised the event.</param>
    /// <param name="row">The row whose value changed.</param>
    public delegate void IVariableArrayInstrumentsEvents_ValueChanged_EventHandler(IViVariableArrayInstrument instrument, IViRow row);

    /// <summary>
    /// Handles <see cref="IViVariableArrayInstrumentsEvents.EndValueChange"/>.
    /// </summary>
    /// <param name="instrument">The instrument that raised the event.</param>
    /// <param name="row">The row whose value change is finished.</param>
    public delegate void IVariableArrayInstrumentsEvents_EndValueChange_EventHandler(IViVariableArrayInstrument instrument, IViRow row);

    /// <summary>
    /// Handles <see cref="IViVariableArrayInstrumentsEvents.RangeExceeded"/>.
    /// </summary>
    /// <param name="instrument">The instrument that raised the event.</param>
    /// <param name="row">The row whose value exceeded its range.</param>
    public delegate void IVariableArrayInstrumentsEvents_RangeExceeded_EventHandler(IViVariableArrayInstrument instrument, IViRow row);

    /// <summary>
    /// Handles <see cref="IViVariableArrayInstrumentsEvents.RowSelectionStateChanged"/>.
    /// </summary>
    /// <param name="instrument">The instrument that raised the event.</param>
    /// <param name="row">The row whose selection state changed.</param>
    /// <param name="isSelected">The new selection state of the row.</param>
    public delegate void IVariableArrayInstrumentsEvents_RowSelectionStateChanged_EventHandler(IViVariableArrayInstrument instrument, IViRow row, bool isSelected);
}
