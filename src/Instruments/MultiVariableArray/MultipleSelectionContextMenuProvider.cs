/*
 * Builds the context menu shown for selected rows of a MultiVarArray. It collects the variable
 * managers of all selected rows in row order and asks the first selected row's manager for a
 * variable menu covering them. That menu is then merged with a copy-value menu, the
 * multiple-selection row menu and a column menu. Returns null when the first selected row is
 * missing or is not a VariableRow.
 */
using System.Linq;
using System.Windows.Forms;
using torneTec.Visualization.Instruments.ContextMenus;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class MultipleSelectionContextMenuProvider
    {
        private readonly MultiVarArray multiVarArray;

        public MultipleSelectionContextMenuProvider(MultiVarArray owner)
        {
            this.multiVarArray = owner;
        }

        internal ContextMenuStrip GetMenu()
        {
            ContextMenuStrip contextMenuStrip = null;
            // Every row must be a VariableRow, because Cast throws otherwise. Rows are enumerated
            // once to size the array and once to fill it; for example, rows 0 and 2 selected give
            // a two-element array holding row 0's manager, then row 2's.
            VariableManagerBase[] selectedVariableManagers = new VariableManagerBase[this.multiVarArray.Rows.Cast<VariableRow>().Count(row => row.IsSelected)];
            int i = 0;
            foreach (VariableRow variableRow in this.multiVarArray.Rows.Cast<VariableRow>().Where(row => row.IsSelected))
            {
                selectedVariableManagers[i] = variableRow.VariableManager;
                i++;
            }

            VariableRow firstSelectedRow = this.multiVarArray.Rows.FirstSelectedRow as VariableRow;
            if (firstSelectedRow != null)
            {
                ContextMenuStrip variableMenu = firstSelectedRow.VariableManager.GetVariableMenu(selectedVariableManagers);

                CopyValueContextMenuStrip copyValueMenuStrip = new CopyValueContextMenuStrip(selectedVariableManagers);
                MultipleSelectionRowContextMenu multipleSelectionRowMenu = new MultipleSelectionRowContextMenu(this.multiVarArray);
                ColumnContextMenu columnContextMenu = new ColumnContextMenu(this.multiVarArray.Columns, this.multiVarArray.Columns.Count);
                contextMenuStrip = ContextMenuStripMerger.Merge(variableMenu, copyValueMenuStrip, false);
                contextMenuStrip = ContextMenuStripMerger.Merge(contextMenuStrip, multipleSelectionRowMenu, true);
                contextMenuStrip = ContextMenuStripMerger.Merge(contextMenuStrip, columnContextMenu, false);
            }

            return contextMenuStrip;
        }
    }
}
