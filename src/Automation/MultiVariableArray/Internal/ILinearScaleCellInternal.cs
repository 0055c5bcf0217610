namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Scale range members shared by the bar and slider cells, called on the UI thread.
    /// </summary>
    public interface ILinearScaleCellInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets the converted maximum of the scale.
        /// </summary>
        double MaxConverted { get; set; }

        /// <summary>
        /// Gets or sets the source maximum of the scale.
        /// </summary>
        double MaxSource { get; set; }

        /// <summary>
        /// Gets or sets the converted minimum of the scale.
        /// </summary>
        double MinConverted { get; set; }

        /// <summary>
        /// Gets or sets the source minimum of the scale.
        /// </summary>
        double MinSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the range of the variable is used.
        /// </summary>
        bool UseVariableRange { get; set; }

        #endregion Properties
    }
}
