/*
 * Draws an LED as a square fitted into the cell, vertically centered and one pixel in from the
 * left edge, with optional text beside it.
 */
using System.Drawing;
using System.Windows.Forms;
using torneTec.Common.Types.Renderer;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

internal static class LedDrawingHelper
{
    internal static void Draw(PaintEventArgs e, Rectangle bounds, Color color, string text, Color textColor, Font font)
    {
        // Draw the LED

        // Sets a quadratic bound around the center of the given cell (which then enframes the LED:
        var side = Math.Min(bounds.Height, bounds.Width);
        // Bounds 40 wide and 16 high give side 16 and margin 0; bounds 16 wide and 40 high give
        // side 16 and margin 12.
        var topMargin = (bounds.Height - side) / 2;

        var rect = new Rectangle(bounds.Left + 1, bounds.Top + topMargin, side, side);

        // Cells this small get neither the LED nor its text.
        if (rect.Width <= 2 || rect.Height <= 2)
        {
            return;
        }

        LedRenderer.Draw(e.Graphics, rect, color);

        if (text != string.Empty)
        {
            // The text starts 4 pixels right of the LED; it is drawn on a single line, and
            // NoPrefix keeps '&' literal.
            var textRect = new Rectangle(bounds.Left + side + 4, bounds.Top, bounds.Width - side - 4, bounds.Height);

            if (textRect.Width > 0 && textRect.Height > 0)
            {
                TextRenderer.DrawText(e.Graphics, text, font, textRect, textColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping);
            }
        }
    }
}
