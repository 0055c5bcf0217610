using System;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    /// <summary>
    /// Dialog used to manipulate the columns of a <see cref="MultiVarArray"/> visualizer instance.
    /// </summary>
    public partial class ConfigureColumnsDialog : Form {
        private readonly MultiVarArray variableArray;

        #region Ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="client"></param>
        public ConfigureColumnsDialog(MultiVarArray client) {
            // InitializeComponent must run before the fill methods, because they populate list
            // boxes that it creates.
            this.variableArray = client;
            InitializeComponent();
            FillColumnTypes();
            // Column types are filled first, so the buttons that depend on a type selection are
            // already set before the current columns are listed.
            FillCurrentColumnConfiguration();
        }

        #endregion
        

        #region Dlg controls

        private void Button2_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Create a (new) column and inesert it after the last column in current configuration.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAppend_Click(object sender, EventArgs e) {
            // Using the current column count as the position places the new column after the last
            // one; an empty table gives position 0.
            var id = variableArray.Columns.Count;
            CreateNewColumn(id);
        }

        /// <summary>
        /// Remove selected column from current configuration.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDelete_Click(object sender, EventArgs e) {
            var id = listCurrentConfig.SelectedIndex;
            // Deleting is only reached with a selection, because UpdateButtons disables this
            // button when nothing is selected.
            variableArray.Columns.RemoveAt(id);
            // After a removal the remaining columns are renumbered so that positions stay
            // contiguous.
            variableArray.Columns.RepositionColumns(true);
            FillCurrentColumnConfiguration();

            // The same index is kept selected so that the next column moves into the deleted slot;
            // if the last column was removed, the one before it is selected instead, and an
            // emptied list keeps no selection.
            if(id < listCurrentConfig.Items.Count) {
                listCurrentConfig.SelectedIndex = id;
            } else if(listCurrentConfig.Items.Count > 0) {
                listCurrentConfig.SelectedIndex = id - 1;
            }
            buttonDelete.Focus();
        }

        private void ButtonDown_Click(object sender, EventArgs e) {
            var id = listCurrentConfig.SelectedIndex;
            variableArray.Columns.MoveDown(id);
            FillCurrentColumnConfiguration();
            // The selection follows the moved column; the button is disabled for the last item, so
            // id + 1 stays in range.
            listCurrentConfig.SelectedIndex = id + 1;
            buttonDown.Focus();
        }

        private void ButtonInsert_Click(object sender, EventArgs e) {
            // With no selection, SelectedIndex is -1, so the new column is inserted at the front
            // rather than at an invalid position.
            var id = Math.Max(0, listCurrentConfig.SelectedIndex);
            CreateNewColumn(id);
        }

        private void ButtonUp_Click(object sender, EventArgs e) {
            var id = listCurrentConfig.SelectedIndex;
            variableArray.Columns.MoveUp(id);
            FillCurrentColumnConfiguration();
            // The button is disabled for the first item, so id - 1 is never negative here.
            listCurrentConfig.SelectedIndex = id - 1;
            buttonUp.Focus();
        }

        /// <summary>
        /// Create a new column (of selected type (if any)) to position id.
        /// </summary>
        /// <param name="id"></param>
        private void CreateNewColumn(int id) {
            var selectedItem = listColumnTypes.SelectedItem as ColumnTypeWrapper;
            // Nothing is created when no column type is selected.
            if(selectedItem != null) {
                selectedItem.CreateNewColumn(variableArray.Columns, id);
                FillCurrentColumnConfiguration();
                // The new column sits at position id, so selecting id highlights it.
                listCurrentConfig.SelectedIndex = id;
            }
        }

        /// <summary>
        /// Create <see cref="ColumnTypeWrapper"/> for each possible and allowed value and 
        /// add them to the list of column types for selection.
        /// </summary>
        private void FillColumnTypes() {
            foreach(ColumnTypes value in Enum.GetValues(typeof(ColumnTypes))) {
                // Value columns are offered once for each value cell type, and SelectionBox is
                // left out of that list.
                if (value == ColumnTypes.Value) {
                    foreach (ValueCellTypes svalue in Enum.GetValues(typeof(ValueCellTypes))) {
                        if (svalue != ValueCellTypes.SelectionBox) {
                            var wrapper = new ColumnTypeWrapper(value, svalue);
                            listColumnTypes.Items.Add(wrapper);
                        }
                    }
                } else {
                    var wrapper = new ColumnTypeWrapper(value);
                    listColumnTypes.Items.Add(wrapper);
                }
            }

            // prudence
            UpdateButtons();
        }

        /// <summary>
        /// Clear current configuration list and (re)fill with descriptions.
        /// </summary>
        private void FillCurrentColumnConfiguration() {
            // The list is rebuilt from the column collection so that it always mirrors the current
            // order; this drops the selection, so callers reselect afterwards.
            listCurrentConfig.Items.Clear();

            var cols = variableArray.Columns
                .Select(cb => cb.Description);

            foreach(var col in cols) {
                listCurrentConfig.Items.Add(col);
            }

            UpdateButtons();
        }

        private void listColumnTypes_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateButtons();
        }

        private void listCurrentConfig_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateButtons();
        }

        /// <summary>
        /// Readjust button layout based on available elements.
        /// </summary>
        private void UpdateButtons() {
            if (listCurrentConfig.SelectedItem != null) {
                buttonUp.Enabled = listCurrentConfig.SelectedIndex > 0;
                // Down is disabled on the last item, and Up is disabled on the first item.
                buttonDown.Enabled = listCurrentConfig.SelectedIndex < listCurrentConfig.Items.Count-1;
                buttonDelete.Enabled = true;
            } else {
                buttonDelete.Enabled = false;
                buttonDown.Enabled = false;
                buttonUp.Enabled = false;
            }

            // Append and Insert both need a column type to create, so both depend on the type
            // selection alone.
            if (listColumnTypes.SelectedItem != null) {
                buttonInsert.Enabled = true;
                buttonAppend.Enabled = true;
            } else {
                buttonInsert.Enabled = false;
                buttonAppend.Enabled = false;
            }
        }

        #endregion
    }
}
