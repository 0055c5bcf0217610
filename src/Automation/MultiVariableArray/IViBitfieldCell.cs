namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a bitfield cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViBitfieldCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        #endregion Properties
    }
}
