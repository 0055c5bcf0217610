namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a column of the variable array instrument.
    /// </summary>
    [ComVisible(true)]
    public interface IViColumn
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

        /// <summary>
        /// Moves the column one place to the right.
        /// </summary>
        void MoveDown();

        /// <summary>
        /// Moves the column to the last place.
        /// </summary>
        void MoveToBottom();

        /// <summary>
        /// Moves the column to the first place.
        /// </summary>
        void MoveToTop();

        /// <summary>
        /// Moves the column one place to the left.
        /// </summary>
        void MoveUp();

        #endregion Methods
    }
}
