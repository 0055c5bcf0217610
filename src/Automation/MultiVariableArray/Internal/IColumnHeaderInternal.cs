namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViColumnHeader"/>, called on the UI thread.
    /// </summary>
    public interface IColumnHeaderInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets the text of the column header.
        /// </summary>
        string Text { get; set; }

        #endregion Properties
    }
}
