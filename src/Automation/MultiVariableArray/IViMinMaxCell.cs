namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a min/max cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViMinMaxCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        /// <summary>
        /// Gets the largest value seen since the last reset.
        /// </summary>
        double Max { get; }

        /// <summary>
        /// Gets the smallest value seen since the last reset.
        /// </summary>
        double Min { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the minimum and maximum.
        /// </summary>
        void Reset();

        #endregion Methods
    }
}
