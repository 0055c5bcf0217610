namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of the value members of <see cref="IViPushButtonCell"/>, called on the UI thread.
    /// </summary>
    public interface IPushButtonCellInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets the converted value written when the button is pressed.
        /// </summary>
        double ValueConverted { get; set; }

        /// <summary>
        /// Gets or sets the source value written when the button is pressed.
        /// </summary>
        double ValueSource { get; set; }

        #endregion Properties
    }
}
