namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViDefaultLedState"/>, called on the UI thread.
    /// </summary>
    public interface IDefaultLedStateInternal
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
