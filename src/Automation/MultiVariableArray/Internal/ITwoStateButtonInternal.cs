namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// On and off values shared by the check button and on/off button cells, called on the UI thread.
    /// </summary>
    public interface ITwoStateButtonInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets the converted off value.
        /// </summary>
        double OffValueConverted { get; set; }

        /// <summary>
        /// Gets or sets the source off value.
        /// </summary>
        double OffValueSource { get; set; }

        /// <summary>
        /// Gets or sets the converted on value.
        /// </summary>
        double OnValueConverted { get; set; }

        /// <summary>
        /// Gets or sets the source on value.
        /// </summary>
        double OnValueSource { get; set; }

        #endregion Properties
    }
}
