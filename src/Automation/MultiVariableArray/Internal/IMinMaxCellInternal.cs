namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViMinMaxCell"/>, called on the UI thread.
    /// </summary>
    public interface IMinMaxCellInternal
    {
        #region Properties

        /// <summary>
        /// Gets the largest value seen since the last reset.
        /// </summary>
        double Max { get; }

        /// <summary>
        /// Gets the smallest value seen since the last reset.
        /// </summary>
        double Min { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the minimum and maximum.
        /// </summary>
        void Reset();

        #endregion Methods
    }
}
