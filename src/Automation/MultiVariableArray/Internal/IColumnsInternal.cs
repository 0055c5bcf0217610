namespace torneTec.Visualization.Automation.Internal
{
    using System.Collections;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Internal twin of <see cref="IViColumns"/>, called on the UI thread.
    /// </summary>
    public interface IColumnsInternal
    {
        #region Properties

        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        int Count { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds a column of the given type.
        /// </summary>
        IViColumn Add(VariableArrayColumnTypeConstants variableArrayColumnType);

        /// <summary>
        /// Returns an enumerator over the columns.
        /// </summary>
        IEnumerator GetEnumerator();

        /// <summary>
        /// Returns the column at the given index.
        /// </summary>
        IViColumn Item(int index);

        #endregion Methods
    }
}
