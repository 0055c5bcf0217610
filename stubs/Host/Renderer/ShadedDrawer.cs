// Stand-in for the host framework: fills a shape with a colour and gives it a shaded edge.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace torneTec.Visualization.Renderer
{
    public static class ShadedDrawer
    {
        /// <summary>Fills the path with the colour and draws its edge in a darker shade.</summary>
        public static void DrawPath(PaintEventArgs e, Rectangle bounds, GraphicsPath path, Color color)
        {
            if (path.PointCount == 0)
            {
                return;
            }

            var graphics = e.Graphics;
            var oldMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var fill = CreateFillBrush(bounds, color))
            using (var edge = new Pen(ControlPaint.Dark(color)))
            {
                graphics.FillPath(fill, path);
                graphics.DrawPath(edge, path);
            }

            graphics.SmoothingMode = oldMode;
        }

        /// <summary>Fills the polygon with the colour and draws its edge in a darker shade.</summary>
        public static void DrawPolygon(PaintEventArgs e, Rectangle bounds, PointF[] points, Color color)
        {
            if (points == null || points.Length < 3)
            {
                return;
            }

            using (var path = new GraphicsPath())
            {
                path.AddPolygon(points);
                DrawPath(e, bounds, path, color);
            }
        }

        /// <summary>Fills the rectangle with the colour and draws its edge in a darker shade.</summary>
        public static void DrawRect(PaintEventArgs e, Rectangle rect, Color color)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            using (var fill = CreateFillBrush(rect, color))
            using (var edge = new Pen(ControlPaint.Dark(color)))
            {
                e.Graphics.FillRectangle(fill, rect);
                e.Graphics.DrawRectangle(edge, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
        }

        /// <summary>
        /// A gradient from a lighter shade at the upper left to the colour at the lower right of the
        /// bounds; a plain brush where the bounds are empty.
        /// </summary>
        private static Brush CreateFillBrush(Rectangle bounds, Color color)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return new SolidBrush(color);
            }

            return new LinearGradientBrush(bounds, ControlPaint.Light(color), color, LinearGradientMode.ForwardDiagonal);
        }
    }
}
