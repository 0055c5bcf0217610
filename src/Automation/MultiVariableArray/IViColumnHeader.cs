namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of a column header cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViColumnHeader
    {
        #region Properties

        /// <summary>
        /// Gets or sets the text of the column header.
        /// </summary>
        string Text { get; set; }

        #endregion Properties
    }
}
