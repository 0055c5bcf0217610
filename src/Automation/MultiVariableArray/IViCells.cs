namespace torneTec.Visualization.Automation
{
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of the cells of a row.
    /// </summary>
    [ComVisible(true)]
    public interface IViCells
    {
        #region Properties

        /// <summary>
        /// Gets the number of cells.
        /// </summary>
        int Count { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns an enumerator over the cells.
        /// </summary>
        IEnumerator GetEnumerator();

        /// <summary>
        /// Returns the automation object of the cell at the given index.
        /// </summary>
        object Item(int index);

        #endregion Methods
    }
}
