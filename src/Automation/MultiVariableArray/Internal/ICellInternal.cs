namespace torneTec.Visualization.Automation.Internal
{
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Internal twin of <see cref="IViCell"/>, called on the UI thread.
    /// </summary>
    public interface ICellInternal
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        #endregion Properties
    }
}
