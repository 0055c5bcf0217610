namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a multi-state LED cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViMultistateLedCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        /// <summary>
        /// Gets the state shown when no LED state matches.
        /// </summary>
        IViDefaultLedState DefaultState { get; }

        /// <summary>
        /// Gets the LED states of the cell.
        /// </summary>
        IViLedStates LedStates { get; }

        #endregion Properties
    }
}
