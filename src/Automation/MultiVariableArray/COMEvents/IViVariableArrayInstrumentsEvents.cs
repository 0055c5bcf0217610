namespace torneTec.Visualization.Automation.COMEvents
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM source interface of the variable array instrument's events. Each method matches the
    /// instrument's event of the same name and the signature of its delegate.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViVariableArrayInstrumentsEvents
    {
        #region Methods

        /// <summary>
        /// Called before the value of a row is changed.
        /// </summary>
        void BeginValueChange(IViVariableArrayInstrument instrument, IViRow row);

        /// <summary>
        /// Called after a value change of a row is finished.
        /// </summary>
        void EndValueChange(IViVariableArrayInstrument instrument, IViRow row);

        /// <summary>
        /// Called when the value of a row exceeds its range.
        /// </summary>
        void RangeExceeded(IViVariableArrayInstrument instrument, IViRow row);

        /// <summary>
        /// Called when the selection state of a row changed.
        /// </summary>
        void RowSelectionStateChanged(IViVariableArrayInstrument instrument, IViRow row, bool isSelected);

        /// <summary>
        /// Called when the value of a row changed.
        /// </summary>
        void ValueChanged(IViVariableArrayInstrument instrument, IViRow row);

        #endregion Methods
    }
}
