namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViMultistateLedCell"/>, called on the UI thread.
    /// </summary>
    public interface IMultiStateLedCellInternal
    {
        #region Properties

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
