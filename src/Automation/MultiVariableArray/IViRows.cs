namespace torneTec.Visualization.Automation
{
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of the row collection of the variable array instrument.
    /// </summary>
    [ComVisible(true)]
    public interface IViRows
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
