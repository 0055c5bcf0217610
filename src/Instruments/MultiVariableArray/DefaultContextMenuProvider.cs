/*
 * Hands out column menus for a MultiVarArray. Each call builds a new ColumnContextMenu at index
 * Columns.Count, so its delete item is disabled. Any point argument is ignored, and the out point
 * is always default, which is (0,0).
 */
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class DefaultContextMenuProvider : IMenuProvider
    {
        private readonly MultiVarArray owner;

        public DefaultContextMenuProvider(MultiVarArray owner)
        {
            this.owner = owner;
        }

        public ContextMenuStrip GetContextMenu(Point point)
        {
            return this.GetContextMenu();
        }

        public ContextMenuStrip GetContextMenu()
        {
            return new ColumnContextMenu(this.owner.Columns, this.owner.Columns.Count);
        }

        public ContextMenuStrip GetContextMenuAndPosition(out Point point)
        {
            point = default;
            return this.GetContextMenu();
        }
    }
}
