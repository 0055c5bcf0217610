/*
 * Supplies context menus for a given point or without one; the third variant also returns the
 * point to show it at through an out parameter.
 */
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IMenuProvider
    {
        ContextMenuStrip GetContextMenu(Point point);
        ContextMenuStrip GetContextMenu();
        ContextMenuStrip GetContextMenuAndPosition(out Point point);
    }
}
