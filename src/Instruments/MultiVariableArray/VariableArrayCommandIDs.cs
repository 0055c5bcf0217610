/*
 * Defines thirty integer command identifiers for the variable array, covering selection movement,
 * row moves, editing, configuration, row deletion, sorting and paste. The values run from 37450 to
 * 37479 without gaps, in declaration order. Because they are const, each value is copied into the
 * code that uses it when that code is compiled, so changing a value takes effect only after those
 * users are rebuilt. The class has no access modifier, which makes it internal to its assembly.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {
  class VariableArrayCommandIDs {

    /* Keys */

    public const int ID_VARIABLE_ARRAY_SELECTION_ONE_UP = 37450;

    public const int ID_VARIABLE_ARRAY_SELECTION_ONE_DOWN = 37451;

    public const int ID_VARIABLE_ARRAY_SELECTION_ONE_LEFT = 37452;

    public const int ID_VARIABLE_ARRAY_SELECTION_ONE_RIGHT = 37453;

    public const int ID_VARIABLE_ARRAY_SELECTION_ADD_ONE_UP = 37454;

    public const int ID_VARIABLE_ARRAY_SELECTION_ADD_ONE_DOWN = 37455;

    public const int ID_VARIABLE_ARRAY_SELECTION_PRE_ONE_UP = 37456;

    public const int ID_VARIABLE_ARRAY_SELECTION_PRE_ONE_DOWN = 37457;

    public const int ID_VARIABLE_ARRAY_SELECTION_PRE_SELECT = 37458;

    public const int ID_VARIABLE_ARRAY_SELECTION_CELL_FIRST = 37459;

    public const int ID_VARIABLE_ARRAY_SELECTION_CELL_LAST = 37460;

    public const int ID_VARIABLE_ARRAY_SELECTION_HOME = 37461;

    public const int ID_VARIABLE_ARRAY_SELECTION_END = 37462;

    public const int ID_VARIABLE_ARRAY_SELECTION_PAGE_UP = 37463;

    public const int ID_VARIABLE_ARRAY_SELECTION_PAGE_DOWN = 37464;

    public const int ID_VARIABLE_ARRAY_SELECTION_ALLROWS = 37465;

    public const int ID_VARIABLE_ARRAY_SELECTION_MOVE_ROW_UP = 37466;

    public const int ID_VARIABLE_ARRAY_SELECTION_MOVE_ROW_DOWN = 37467;

    /// <summary>
    /// From this ID on the commands act on indicators, bits, editing, configuration, rows, sorting
    /// and paste rather than moving the selection.
    /// </summary>
    public const int ID_VARIABLE_ARRAY_INDICATOR_RESET = 37468;

    public const int ID_VARIABLE_ARRAY_BITS_TOGGLE = 37469;

    public const int ID_VARIABLE_ARRAY_EDITING_START = 37470;

    public const int ID_VARIABLE_ARRAY_COMBOBOX_DROPDOWN = 37471;

    public const int ID_VARIABLE_ARRAY_CONFIGURE_CELL = 37472;

    public const int ID_VARIABLE_ARRAY_CONFIGURE_COLUMNS = 37473;

    public const int ID_VARIABLE_ARRAY_TOGGLE_VALUE_CELL_TYPE = 37474;

    public const int ID_VARIABLE_ARRAY_ROW_DELETE = 37475;

    public const int ID_VARIABLE_ARRAY_BUTTON_PRESS = 37476;

    public const int ID_VARIABLE_ARRAY_SORT_BY_CUR_COL_UP = 37477;

    public const int ID_VARIABLE_ARRAY_SORT_BY_CUR_COL_DOWN = 37478;

    /// <summary>
    /// The last and highest ID, 37479.
    /// </summary>
    public const int ID_VARIABLE_ARRAY_PASTE = 37479;
  }
}
