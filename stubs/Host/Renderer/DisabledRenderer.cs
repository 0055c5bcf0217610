// Stand-in for the host framework: draws the embossed "disabled" look (cross and text).
using System.Drawing;

namespace torneTec.Visualization.Renderer
{
    public static class DisabledRenderer
    {
        /// <summary>
        /// Draws a cross over the rectangle: first in the lower-right colour shifted by one pixel,
        /// then in the upper-left colour, so it looks engraved.
        /// </summary>
        public static void DrawDisabledCross(Graphics g, Rectangle bounds, Color leftUp, Color rightDown)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            using (var shadow = new Pen(rightDown))
            using (var light = new Pen(leftUp))
            {
                g.DrawLine(shadow, bounds.Left + 1, bounds.Top + 1, bounds.Right + 1, bounds.Bottom + 1);
                g.DrawLine(shadow, bounds.Left + 1, bounds.Bottom + 1, bounds.Right + 1, bounds.Top + 1);
                g.DrawLine(light, bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
                g.DrawLine(light, bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
            }
        }

        /// <summary>
        /// Draws the text twice: in the lower-right colour shifted by one pixel, then in the
        /// upper-left colour at its place.
        /// </summary>
        public static void DrawDisabledText(Graphics g, string text, Font font, Color leftUp, Color rightDown, Rectangle bounds, StringFormat format)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var shifted = new RectangleF(bounds.X + 1, bounds.Y + 1, bounds.Width, bounds.Height);
            using (var shadow = new SolidBrush(rightDown))
            using (var light = new SolidBrush(leftUp))
            {
                g.DrawString(text, font, shadow, shifted, format);
                g.DrawString(text, font, light, bounds, format);
            }
        }
    }
}
