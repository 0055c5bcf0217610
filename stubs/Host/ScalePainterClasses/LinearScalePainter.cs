// Stand-in for the host framework: paints a horizontal linear scale (ticks and labels) and maps
// values to pixel positions and back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using torneTec.Visualization.Instruments.VariableVisualization;

namespace torneTec.Visualization.ScalePainterClasses
{
    public class LinearScalePainter
    {
        private const int TickLength = 4;
        private const int MinPixelsPerLabel = 40;

        private readonly IParentWindow parentWindow;
        private readonly List<double> tickValues = new List<double>();
        private double min;
        private double max = 100;
        private bool calculationLocked;
        private Rectangle extent;
        private bool extentSet;
        private double labelDivisor = 1;

        public LinearScalePainter(IParentWindow parentWindow)
        {
            this.parentWindow = parentWindow;
            Labels = new ScaleLabels(this);
            Tics = new ScaleTics();
            Recalculate();
        }

        public ScaleLabels Labels { get; }

        public ScaleTics Tics { get; }

        public double Min
        {
            get => min;
            set
            {
                min = value;
                Recalculate();
            }
        }

        public double Max
        {
            get => max;
            set
            {
                max = value;
                Recalculate();
            }
        }

        /// <summary>While true, changes of Min/Max do not recalculate ticks and layout.</summary>
        public bool CalculationLocked
        {
            get => calculationLocked;
            set
            {
                calculationLocked = value;
                Recalculate();
            }
        }

        /// <summary>Height of the ticks plus one line of labels.</summary>
        public int PreferredHeight => TickLength + LabelHeight + 1;

        /// <summary>The horizontal range of the scale (from the minimum to the maximum tick).</summary>
        public Rectangle ScaleRect { get; private set; }

        private int LabelHeight => TextRenderer.MeasureText("0", Labels.Font ?? Control.DefaultFont).Height;

        /// <summary>
        /// Places the scale at the bottom of the given rectangle and returns the part above it.
        /// </summary>
        public Rectangle SetExtent(Rectangle rect)
        {
            extent = rect;
            extentSet = true;
            Layout();
            return RemainingRect;
        }

        private Rectangle RemainingRect
        {
            get
            {
                int scaleHeight = Math.Min(PreferredHeight, Math.Max(extent.Height, 0));
                return new Rectangle(extent.X, extent.Y, extent.Width, Math.Max(extent.Height - scaleHeight, 0));
            }
        }

        public int HorizontalPositionByValue(double value)
        {
            var scale = ScaleRect;
            if (double.IsNaN(value) || max <= min || scale.Width <= 1)
            {
                return scale.Left;
            }

            double position = scale.Left + ((value - min) / (max - min) * (scale.Width - 1));
            // Far-off values are kept to a few scale widths beyond the scale so the int cast cannot overflow.
            double limit = (scale.Width * 4.0) + Math.Abs((double)scale.Left);
            position = Math.Max(-limit, Math.Min(limit, position));
            return (int)Math.Round(position);
        }

        public double ValueByHorizontalPosition(int position)
        {
            var scale = ScaleRect;
            if (max <= min || scale.Width <= 1)
            {
                return min;
            }

            double value = min + ((double)(position - scale.Left) / (scale.Width - 1) * (max - min));
            return Math.Max(min, Math.Min(max, value));
        }

        public void Draw(PaintEventArgs e)
        {
            var scale = ScaleRect;
            if (scale.Width <= 0 || scale.Height <= 0)
            {
                return;
            }

            var font = Labels.Font ?? Control.DefaultFont;
            int top = scale.Top;
            using (var pen = new Pen(Tics.Color))
            {
                e.Graphics.DrawLine(pen, scale.Left, top, scale.Right - 1, top);
                int lastLabelRight = int.MinValue;
                foreach (double tick in tickValues)
                {
                    int x = HorizontalPositionByValue(tick);
                    e.Graphics.DrawLine(pen, x, top, x, top + Math.Min(TickLength, scale.Height - 1));

                    string text = FormatLabel(tick);
                    var size = TextRenderer.MeasureText(e.Graphics, text, font);
                    int left = x - (size.Width / 2);
                    // Labels that would overlap the previous one are left out.
                    if (left <= lastLabelRight || top + TickLength >= scale.Bottom)
                    {
                        continue;
                    }

                    var labelRect = new Rectangle(left, top + TickLength, size.Width, scale.Bottom - top - TickLength);
                    TextRenderer.DrawText(e.Graphics, text, font, labelRect, Labels.Color, TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.PreserveGraphicsClipping);
                    lastLabelRight = left + size.Width;
                }
            }
        }

        internal void OnFontChanged()
        {
            Recalculate();
            if (extentSet && parentWindow is ISizeReceivingParentWindow sizeReceiver)
            {
                sizeReceiver.RefreshExtent();
            }
        }

        private string FormatLabel(double value)
        {
            return (value / labelDivisor).ToString("G4", CultureInfo.CurrentCulture);
        }

        /// <summary>Exponent, ticks and layout for the current limits.</summary>
        private void Recalculate()
        {
            if (calculationLocked)
            {
                return;
            }

            double largest = Math.Max(Math.Abs(min), Math.Abs(max));
            int exponent = largest > 0 && !double.IsInfinity(largest) ? (int)Math.Floor(Math.Log10(largest)) : 0;
            if (exponent >= 4 || exponent <= -4)
            {
                labelDivisor = Math.Pow(10, exponent);
                Labels.ExponentString = "E" + exponent.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                labelDivisor = 1;
                Labels.ExponentString = string.Empty;
            }

            Layout();
            parentWindow?.Invalidate(extent);
        }

        private void Layout()
        {
            var font = Labels.Font ?? Control.DefaultFont;
            int inset = (Math.Max(TextRenderer.MeasureText(FormatLabel(min), font).Width, TextRenderer.MeasureText(FormatLabel(max), font).Width) / 2) + 1;
            int scaleHeight = Math.Min(PreferredHeight, Math.Max(extent.Height, 0));
            int width = Math.Max(extent.Width - (2 * inset), 0);
            ScaleRect = new Rectangle(extent.X + inset, extent.Bottom - scaleHeight, width, scaleHeight);

            tickValues.Clear();
            if (max <= min || double.IsInfinity(max - min))
            {
                tickValues.Add(min);
                return;
            }

            int maxLabels = Math.Max(width / MinPixelsPerLabel, 1);
            double step = NiceStep((max - min) / maxLabels);
            double first = Math.Ceiling(min / step) * step;
            for (int i = 0; first + (i * step) <= max + (step * 1e-9) && i <= 1000; i++)
            {
                tickValues.Add(first + (i * step));
            }
        }

        /// <summary>The smallest step of 1, 2 or 5 times a power of ten that is not below the raw step.</summary>
        private static double NiceStep(double rawStep)
        {
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
            double normalized = rawStep / magnitude;
            double nice = normalized <= 1 ? 1 : normalized <= 2 ? 2 : normalized <= 5 ? 5 : 10;
            return nice * magnitude;
        }
    }

    public class ScaleLabels
    {
        private readonly LinearScalePainter painter;
        private Font font;

        internal ScaleLabels(LinearScalePainter painter)
        {
            this.painter = painter;
        }

        public Color Color { get; set; } = SystemColors.ControlText;

        public Font Font
        {
            get => font;
            set
            {
                font = value;
                painter.OnFontChanged();
            }
        }

        /// <summary>The power of ten the labels are divided by, e.g. "E6"; empty when none.</summary>
        public string ExponentString { get; internal set; } = string.Empty;
    }

    public class ScaleTics
    {
        public Color Color { get; set; } = SystemColors.ControlText;
    }
}
