// Stand-in for the host framework: draws an LED (a filled circle in the LED colour with a frame).
using System.Drawing;
using System.Drawing.Drawing2D;

namespace torneTec.Common.Types.Renderer
{
    public enum LedRendererStyle
    {
        /// <summary>The LED gets a light highlight in its upper left part.</summary>
        Bright = 0,
    }

    public enum LedRendererFrame
    {
        /// <summary>A sunken frame: dark at the upper left, light at the lower right.</summary>
        Inset = 0,
    }

    public static class LedRenderer
    {
        /// <summary>Draws a bright LED with an inset frame in the largest circle inside bounds.</summary>
        public static void Draw(Graphics graphics, Rectangle bounds, Color color)
        {
            Draw(graphics, bounds, color, LedRendererStyle.Bright, Color.Empty, LedRendererFrame.Inset, false);
        }

        /// <summary>
        /// Fills bounds with backColor (unless it is empty), then draws the LED as a circle in the
        /// LED colour (grey when disabled) centred in bounds, with the given frame.
        /// </summary>
        public static void Draw(Graphics graphics, Rectangle bounds, Color color, LedRendererStyle style, Color backColor, LedRendererFrame frame, bool disabled)
        {
            if (!backColor.IsEmpty)
            {
                using (Brush back = new SolidBrush(backColor))
                {
                    graphics.FillRectangle(back, bounds);
                }
            }

            int side = System.Math.Min(bounds.Width, bounds.Height) - 1;
            if (side <= 2)
            {
                return;
            }

            Rectangle led = new Rectangle(bounds.Left + (bounds.Width - side) / 2, bounds.Top + (bounds.Height - side) / 2, side, side);
            Color fill = disabled ? SystemColors.ControlDark : color;

            SmoothingMode oldMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush brush = new SolidBrush(fill))
            {
                graphics.FillEllipse(brush, led);
            }

            if (style == LedRendererStyle.Bright && side > 6)
            {
                Rectangle highlight = new Rectangle(led.Left + side / 5, led.Top + side / 5, side / 3, side / 3);
                using (Brush brush = new SolidBrush(Color.FromArgb(140, Color.White)))
                {
                    graphics.FillEllipse(brush, highlight);
                }
            }

            if (frame == LedRendererFrame.Inset)
            {
                using (Pen dark = new Pen(SystemColors.ControlDark))
                using (Pen light = new Pen(SystemColors.ControlLightLight))
                {
                    graphics.DrawArc(dark, led, 135f, 180f);
                    graphics.DrawArc(light, led, 315f, 180f);
                }
            }

            graphics.SmoothingMode = oldMode;
        }
    }
}
