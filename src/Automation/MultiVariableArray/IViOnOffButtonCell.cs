namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of an on/off button cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViOnOffButtonCell
    {
        #region Properties

        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        VariableArrayCellTypeConstants CellType { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the value is shown on the button.
        /// </summary>
        bool DisplayValue { get; set; }

        /// <summary>
        /// Gets or sets the converted off value.
        /// </summary>
        double OffValueConverted { get; set; }

        /// <summary>
        /// Gets or sets the source off value.
        /// </summary>
        double OffValueSource { get; set; }

        /// <summary>
        /// Gets or sets the converted on value.
        /// </summary>
        double OnValueConverted { get; set; }

        /// <summary>
        /// Gets or sets the source on value.
        /// </summary>
        double OnValueSource { get; set; }

        /// <summary>
        /// Gets or sets the text of the button.
        /// </summary>
        string Text { get; set; }

        #endregion Properties
    }
}
