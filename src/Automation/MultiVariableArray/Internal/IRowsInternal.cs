namespace torneTec.Visualization.Automation.Internal
{
    using System.Collections;

    /// <summary>
    /// Internal twin of <see cref="IViRows"/>, called on the UI thread.
    /// </summary>
    public interface IRowsInternal
    {
        #region Properties

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        int Count { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds a new row.
        /// </summary>
        IViRow Add();

        /// <summary>
        /// Removes all rows.
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns an enumerator over the rows.
        /// </summary>
        IEnumerator GetEnumerator();

        /// <summary>
        /// Returns the row at the given index.
        /// </summary>
        IViRow Item(int index);

        #endregion Methods
    }
}
