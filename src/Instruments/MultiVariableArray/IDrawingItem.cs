/*
 * Declares one draw call that paints an item into given bounds.
 */
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IDrawingItem
    {
        void Draw(PaintEventArgs e, Rectangle bounds);
    }
}
