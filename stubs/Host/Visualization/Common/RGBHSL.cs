// Stand-in for the host framework: colour arithmetic in the HSL model.
using System;
using System.Drawing;

namespace torneTec.Visualization.Common
{
    public static class RGBHSL
    {
        /// <summary>The colour with its HSL lightness set to brightness (clamped to 0..1).</summary>
        public static Color SetBrightness(Color color, double brightness)
        {
            double l = Math.Max(0.0, Math.Min(1.0, brightness));
            double h = color.GetHue() / 360.0;
            double s = color.GetSaturation();

            if (s == 0.0)
            {
                int grey = (int)Math.Round(l * 255.0);
                return Color.FromArgb(color.A, grey, grey, grey);
            }

            double q = l < 0.5 ? l * (1.0 + s) : l + s - l * s;
            double p = 2.0 * l - q;
            return Color.FromArgb(
                color.A,
                ToByte(HueToRgb(p, q, h + 1.0 / 3.0)),
                ToByte(HueToRgb(p, q, h)),
                ToByte(HueToRgb(p, q, h - 1.0 / 3.0)));
        }

        private static double HueToRgb(double p, double q, double t)
        {
            if (t < 0.0)
            {
                t += 1.0;
            }
            if (t > 1.0)
            {
                t -= 1.0;
            }
            if (t < 1.0 / 6.0)
            {
                return p + (q - p) * 6.0 * t;
            }
            if (t < 0.5)
            {
                return q;
            }
            if (t < 2.0 / 3.0)
            {
                return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
            }
            return p;
        }

        private static int ToByte(double value)
        {
            return (int)Math.Round(Math.Max(0.0, Math.Min(1.0, value)) * 255.0);
        }
    }
}
