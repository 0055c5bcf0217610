namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of a push button cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViPushButtonCell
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
        /// Gets or sets the text of the button.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets the converted value written when the button is pressed.
        /// </summary>
        double ValueConverted { get; set; }

        /// <summary>
        /// Gets or sets the source value written when the button is pressed.
        /// </summary>
        double ValueSource { get; set; }

        #endregion Properties
    }
}
