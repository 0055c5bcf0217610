namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViDisplayCell"/>, called on the UI thread.
    /// </summary>
    public interface IDisplayCellInternal
    {
        #region Properties

        /// <summary>
        /// Gets the range check of the cell.
        /// </summary>
        IViRangeCheck RangeCheck { get; }

        #endregion Properties
    }
}
