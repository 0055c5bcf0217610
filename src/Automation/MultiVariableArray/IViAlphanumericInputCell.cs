namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of an alphanumeric input cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViAlphanumericInputCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        /// <summary>
        /// Gets the range check of the cell.
        /// </summary>
        IViRangeCheck RangeCheck { get; }

        #endregion Properties
    }
}
