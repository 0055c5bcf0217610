namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Members shared by all button cells, called on the UI thread.
    /// </summary>
    public interface IButtonCellBaseInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the value is shown on the button.
        /// </summary>
        bool DisplayValue { get; set; }

        /// <summary>
        /// Gets or sets the text of the button.
        /// </summary>
        string Text { get; set; }

        #endregion Properties
    }
}
