namespace torneTec.Visualization.Automation
{
    using System.Collections;
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of the column collection of the variable array instrument.
    /// </summary>
    [ComVisible(true)]
    public interface IViColumns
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
