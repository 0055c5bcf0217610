namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of an LED state.
    /// </summary>
    [ComVisible(true)]
    public interface IViLedState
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
        /// Gets or sets a value indicating whether the upper bound belongs to the range.
        /// </summary>
        bool IncludeMax { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the lower bound belongs to the range.
        /// </summary>
        bool IncludeMin { get; set; }

        /// <summary>
        /// Gets or sets the converted upper bound of the range.
        /// </summary>
        double RangeMaxConverted { get; set; }

        /// <summary>
        /// Gets or sets the source upper bound of the range.
        /// </summary>
        double RangeMaxSource { get; set; }

        /// <summary>
        /// Gets or sets the converted lower bound of the range.
        /// </summary>
        double RangeMinConverted { get; set; }

        /// <summary>
        /// Gets or sets the source lower bound of the range.
        /// </summary>
        double RangeMinSource { get; set; }

        /// <summary>
        /// Gets or sets the text of the state.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the text is shown.
        /// </summary>
        bool TextVisible { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Removes the state from its LED cell.
        /// </summary>
        void Remove();

        #endregion Methods
    }
}
