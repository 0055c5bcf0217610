namespace torneTec.Visualization.Automation.Internal
{
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Internal twin of <see cref="IViRow"/>, called on the UI thread.
    /// </summary>
    public interface IRowInternal
    {
        #region Properties

        /// <summary>
        /// Gets or sets the custom background color of the row as an OLE color.
        /// </summary>
        int BackgroundColor { get; set; }

        /// <summary>
        /// Gets the cells of the row.
        /// </summary>
        IViCells Cells { get; }

        /// <summary>
        /// Gets or sets the custom foreground color of the row as an OLE color.
        /// </summary>
        int ForegroundColor { get; set; }

        /// <summary>
        /// Gets a value indicating whether the row is selected.
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the custom row colors are used.
        /// </summary>
        bool UseCustomColor { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Changes the type of the value cell at the given index and returns the new cell.
        /// </summary>
        object ChangeCellType(int index, VariableArrayValueCellTypeConstants variableArrayCellType);

        /// <summary>
        /// Deletes the row.
        /// </summary>
        void Delete();

        #endregion Methods
    }
}
