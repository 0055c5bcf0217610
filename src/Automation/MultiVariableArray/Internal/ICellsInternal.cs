namespace torneTec.Visualization.Automation.Internal
{
    using System.Collections;

    /// <summary>
    /// Internal twin of <see cref="IViCells"/>, called on the UI thread.
    /// </summary>
    public interface ICellsInternal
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
