namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViAlternatingColors"/>, called on the UI thread.
    /// </summary>
    public interface IAlternatingColorsInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether alternating row colors are used.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the background color of the first row kind as an OLE color.
        /// </summary>
        int FirstBackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the foreground color of the first row kind as an OLE color.
        /// </summary>
        int FirstForegroundColor { get; set; }

        /// <summary>
        /// Gets or sets the background color of the second row kind as an OLE color.
        /// </summary>
        int SecondBackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the foreground color of the second row kind as an OLE color.
        /// </summary>
        int SecondForegroundColor { get; set; }

        #endregion Properties
    }
}
