namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a slider cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViSliderCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        /// <summary>
        /// Gets or sets the converted maximum of the scale.
        /// </summary>
        double MaxConverted { get; set; }

        /// <summary>
        /// Gets or sets the source maximum of the scale.
        /// </summary>
        double MaxSource { get; set; }

        /// <summary>
        /// Gets or sets the converted minimum of the scale.
        /// </summary>
        double MinConverted { get; set; }

        /// <summary>
        /// Gets or sets the source minimum of the scale.
        /// </summary>
        double MinSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the range of the variable is used.
        /// </summary>
        bool UseVariableRange { get; set; }

        #endregion Properties
    }
}
