namespace torneTec.Visualization.Automation.Internal
{
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Internal twin of <see cref="IViColumn"/>, called on the UI thread.
    /// </summary>
    public interface IColumnInternal
    {
        #region Properties

        /// <summary>
        /// Gets the type of the column.
        /// </summary>
        VariableArrayColumnTypeConstants ColumnType { get; }

        /// <summary>
        /// Gets the header cell of the column.
        /// </summary>
        object Header { get; }

        /// <summary>
        /// Gets or sets the width of the column in pixels.
        /// </summary>
        int Width { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Replaces the column by a column of the given type and returns the new column.
        /// </summary>
        IViColumn ChangeType(VariableArrayColumnTypeConstants variableArrayColumnType);

        /// <summary>
        /// Deletes the column.
        /// </summary>
        void Delete();

        /// <summary>
        /// Widens the column to fit its widest cell.
        /// </summary>
        void MaximizeColumnWidth();

        #endregion Methods
    }
}
