namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of the default state of a multi-state LED cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViDefaultLedState
    {
        #region Properties

        /// <summary>
        /// Gets or sets the blinking color as an OLE color.
        /// </summary>
        int BlinkingColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the LED blinks.
        /// </summary>
        bool BlinkingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the blinking interval in milliseconds.
        /// </summary>
        int BlinkingInterval { get; set; }

        /// <summary>
        /// Gets or sets the color as an OLE color.
        /// </summary>
        int Color { get; set; }

        /// <summary>
        /// Gets or sets the text of the state.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the text is shown.
        /// </summary>
        bool TextVisible { get; set; }

        #endregion Properties
    }
}
