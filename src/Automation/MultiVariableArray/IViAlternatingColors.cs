namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of the alternating row colors.
    /// </summary>
    [ComVisible(true)]
    public interface IViAlternatingColors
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
