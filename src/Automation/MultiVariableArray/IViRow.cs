namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a row of the variable array instrument.
    /// </summary>
    [ComVisible(true)]
    public interface IViRow
    {
        #region Properties

        /// <summary>
        /// Gets the additional write connections of the row.
        /// </summary>
        IViAdditionalWriteConnections AdditionalWriteConnections { get; }

        /// <summary>
        /// Gets the additional write variables of the row.
        /// </summary>
        IViAdditionalWriteVariables AdditionalWriteVariables { get; }

        /// <summary>
        /// Gets or sets the custom background color of the row as an OLE color.
        /// </summary>
        int BackgroundColor { get; set; }

        /// <summary>
        /// Gets the cells of the row.
        /// </summary>
        IViCells Cells { get; }

        /// <summary>
        /// Gets or sets the connection of the row.
        /// </summary>
        object Connection { get; set; }

        /// <summary>
        /// Gets the connection assignment of the row.
        /// </summary>
        IViConnectionAssignment ConnectionAssignment { get; }

        /// <summary>
        /// Gets the custom value conversion of the row.
        /// </summary>
        IViCustomValueConversion CustomValueConversion { get; }

        /// <summary>
        /// Gets the display settings and formats of the row.
        /// </summary>
        IViDisplaySettingsAndFormats DisplaySettings { get; }

        /// <summary>
        /// Gets or sets the custom foreground color of the row as an OLE color.
        /// </summary>
        int ForegroundColor { get; set; }

        /// <summary>
        /// Gets a value indicating whether the main variable of the row is valid.
        /// </summary>
        bool IsMainVariableValid { get; }

        /// <summary>
        /// Gets a value indicating whether the row is selected.
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// Gets or sets the main variable of the row.
        /// </summary>
        object MainVariable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the custom row colors are used.
        /// </summary>
        bool UseCustomColor { get; set; }

        /// <summary>
        /// Gets or sets the value of the row.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets the value adjustment and increments of the row.
        /// </summary>
        IViValueAdjustmentAndIncrements ValueAdjustment { get; }

        /// <summary>
        /// Gets or sets the write mode of the row.
        /// </summary>
        WriteMode WriteMode { get; set; }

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

        /// <summary>
        /// Moves the row one place down.
        /// </summary>
        void MoveDown();

        /// <summary>
        /// Moves the row to the bottom.
        /// </summary>
        void MoveToBottom();

        /// <summary>
        /// Moves the row to the top.
        /// </summary>
        void MoveToTop();

        /// <summary>
        /// Moves the row one place up.
        /// </summary>
        void MoveUp();

        #endregion Methods
    }
}
