namespace torneTec.Visualization.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation.Enums;

    /// <summary>
    /// Automation interface of the variable array instrument.
    /// </summary>
    [ComVisible(true)]
    public interface IViVariableArrayInstrument
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the instrument is active.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Gets the alternating row colors.
        /// </summary>
        IViAlternatingColors AlternatingColors { get; }

        /// <summary>
        /// Gets the border of the instrument.
        /// </summary>
        IViBorder Border { get; }

        /// <summary>
        /// Gets or sets the height of the column header in pixels.
        /// </summary>
        int ColumnHeaderHeight { get; set; }

        /// <summary>
        /// Gets the columns of the table.
        /// </summary>
        IViColumns Columns { get; }

        /// <summary>
        /// Gets or sets user-defined data stored with the instrument.
        /// </summary>
        string CustomData { get; set; }

        /// <summary>
        /// Gets the custom properties of the instrument.
        /// </summary>
        IViCustomProperties CustomProperties { get; }

        /// <summary>
        /// Gets or sets the description of the instrument.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets the header of the instrument.
        /// </summary>
        object Header { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the instrument is the main item of a multiple selection.
        /// </summary>
        bool IsMainItem { get; set; }

        /// <summary>
        /// Gets the name of the layout that holds the instrument.
        /// </summary>
        string LayoutName { get; }

        /// <summary>
        /// Gets or sets the name of the instrument.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the font used for numeric output.
        /// </summary>
        IFontWrapper NumericOutputFont { get; }

        /// <summary>
        /// Gets the parent object of the instrument.
        /// </summary>
        object Parent { get; }

        /// <summary>
        /// Gets the position and size of the instrument.
        /// </summary>
        IRectangle Position { get; }

        /// <summary>
        /// Gets the process control object.
        /// </summary>
        object ProcessControl { get; }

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
        /// Gets the script of the instrument.
        /// </summary>
        IViInstrumentScript Script { get; }

        /// <summary>
        /// Gets a value indicating whether the instrument is selected.
        /// </summary>
        bool Selected { get; }

        /// <summary>
        /// Gets or sets the style of the selection border.
        /// </summary>
        SelectionBorderStyle SelectionBorderStyle { get; set; }

        /// <summary>
        /// Gets or sets the color of the separator lines as an OLE color.
        /// </summary>
        int SeperatorColor { get; set; }

        /// <summary>
        /// Gets the font used for text.
        /// </summary>
        IFontWrapper TextFont { get; }

        /// <summary>
        /// Gets or sets the tool tip of the instrument.
        /// </summary>
        string ToolTip { get; set; }

        /// <summary>
        /// Gets the type name of the instrument.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Gets the unique identifier of the instrument.
        /// </summary>
        int UniqueID { get; }

        /// <summary>
        /// Gets or sets a value indicating whether custom colors are used.
        /// </summary>
        bool UseCustomColors { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether custom fonts are used.
        /// </summary>
        bool UseCustomFonts { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Connects the variable with the given path to the instrument.
        /// </summary>
        void Connect(string path);

        /// <summary>
        /// Deletes the instrument.
        /// </summary>
        void Delete();

        /// <summary>
        /// Deselects the instrument.
        /// </summary>
        void Deselect();

        /// <summary>
        /// Moves the instrument one step down in the z-order.
        /// </summary>
        void MoveDown();

        /// <summary>
        /// Moves the instrument to the bottom of the z-order.
        /// </summary>
        void MoveToBottom();

        /// <summary>
        /// Moves the instrument to the top of the z-order.
        /// </summary>
        void MoveToTop();

        /// <summary>
        /// Moves the instrument one step up in the z-order.
        /// </summary>
        void MoveUp();

        /// <summary>
        /// Fits the height of the instrument to its rows.
        /// </summary>
        void OptimizeInstrumentHeight();

        /// <summary>
        /// Fits the width of the instrument to its columns.
        /// </summary>
        void OptimizeInstrumentWidth();

        /// <summary>
        /// Redraws the instrument.
        /// </summary>
        void Redraw();

        /// <summary>
        /// Selects the instrument.
        /// </summary>
        void Select();

        /// <summary>
        /// Adds the instrument to the current selection.
        /// </summary>
        void SelectMulti();

        #endregion Methods
    }
}
