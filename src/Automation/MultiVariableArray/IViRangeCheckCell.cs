namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a range check cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViRangeCheckCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        /// <summary>
        /// Gets or sets the converted upper bound of the range.
        /// </summary>
        double RangeMaxConverted { get; set; }

        /// <summary>
        /// Gets or sets the source upper bound of the range.
        /// </summary>
        double RangeMaxSource { get; set; }

        /// <summary>
        /// Gets or sets the converted lower bound of the range.
        /// </summary>
        double RangeMinConverted { get; set; }

        /// <summary>
        /// Gets or sets the source lower bound of the range.
        /// </summary>
        double RangeMinSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the range of the variable is used.
        /// </summary>
        bool UseVariableRange { get; set; }

        #endregion Properties
    }
}
