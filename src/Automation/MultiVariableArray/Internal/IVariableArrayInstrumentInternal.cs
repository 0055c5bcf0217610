namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViVariableArrayInstrument"/>, called on the UI thread.
    /// </summary>
    public interface IVariableArrayInstrumentInternal
    {
        #region Properties

        /// <summary>
        /// Gets the alternating row colors.
        /// </summary>
        IAlternatingColorsInternal AlternatingColors { get; }

        /// <summary>
        /// Gets or sets the height of the column header in pixels.
        /// </summary>
        int ColumnHeaderHeight { get; set; }

        /// <summary>
        /// Gets the columns of the table.
        /// </summary>
        IViColumns Columns { get; }

        /// <summary>
        /// Gets the font used for numeric output.
        /// </summary>
        IFontWrapper NumericOutputFont { get; }

        /// <summary>
        /// Gets or sets a value indicating whether rows can be sorted by clicking a column header.
        /// </summary>
        bool QuickSortEnabled { get; set; }

        /// <summary>
        /// Gets or sets the width of the row header in pixels.
        /// </summary>
        int RowHeaderWidth { get; set; }

        /// <summary>
        /// Gets the rows of the table.
        /// </summary>
        IViRows Rows { get; }

        /// <summary>
        /// Gets or sets the color of the separator lines as an OLE color.
        /// </summary>
        int SeperatorColor { get; set; }

        /// <summary>
        /// Gets the font used for text.
        /// </summary>
        IFontWrapper TextFont { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Connects the variable with the given path to the instrument.
        /// </summary>
        void Connect(string path);

        /// <summary>
        /// Fits the height of the instrument to its rows.
        /// </summary>
        void OptimizeInstrumentHeight();

        /// <summary>
        /// Fits the width of the instrument to its columns.
        /// </summary>
        void OptimizeInstrumentWidth();

        #endregion Methods
    }
}
