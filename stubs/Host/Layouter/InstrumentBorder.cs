// Stand-in for the host framework: the frame around an instrument (width, bevels), painted and hit-tested by the base.
using System;
using System.Drawing;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;

namespace torneTec.Visualization.Layouter
{
    public interface IBorder
    {
        BevelStyleConstants BevelInnerStyle { get; set; }

        BevelStyleConstants BevelOuterStyle { get; set; }

        int BevelWidth { get; set; }

        bool Enabled { get; set; }

        bool Visible { get; set; }

        int Width { get; set; }

        Color Color { get; set; }

        InstrRegionType QueryHitPointEx(Point point);
    }

    [Serializable]
    public class InstrumentBorder : IBorder, IViBorder
    {
        public BevelStyleConstants BevelInnerStyle { get; set; } = BevelStyleConstants.bevelNone;

        public BevelStyleConstants BevelOuterStyle { get; set; } = BevelStyleConstants.bevelNone;

        public int BevelWidth { get; set; } = 1;

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public int Width { get; set; } = 1;

        public Color Color { get; set; } = SystemColors.ControlDark;

        /// <summary>The outer rectangle of the instrument, in container coordinates.</summary>
        public Rectangle Bounds { get; set; }

        /// <summary>The thickness of the frame on each side: 0 unless it is enabled and visible.</summary>
        public int Thickness
        {
            get
            {
                if (!this.Enabled || !this.Visible)
                {
                    return 0;
                }

                int thickness = this.Width;
                thickness += this.BevelInnerStyle != BevelStyleConstants.bevelNone ? this.BevelWidth : 0;
                thickness += this.BevelOuterStyle != BevelStyleConstants.bevelNone ? this.BevelWidth : 0;
                return thickness;
            }
        }

        /// <summary>A point on the frame is the instrument's title bar (it moves the instrument).</summary>
        public InstrRegionType QueryHitPointEx(Point point)
        {
            int thickness = this.Thickness;

            if (thickness == 0 || !this.Bounds.Contains(point))
            {
                return InstrRegionType.TestUnknown;
            }

            Rectangle inner = this.Bounds;
            inner.Inflate(-thickness, -thickness);
            return inner.Contains(point) ? InstrRegionType.TestUnknown : InstrRegionType.Titlebar;
        }

        public Rectangle GetInnerRectangle(Rectangle outer)
        {
            Rectangle inner = outer;
            int thickness = this.Thickness;
            inner.Inflate(-thickness, -thickness);
            inner.Width = Math.Max(0, inner.Width);
            inner.Height = Math.Max(0, inner.Height);
            return inner;
        }

        public void Paint(Graphics graphics)
        {
            int thickness = this.Thickness;

            if (thickness == 0)
            {
                return;
            }

            using (Pen pen = new Pen(this.Color, thickness))
            {
                Rectangle frame = this.Bounds;
                frame.Inflate(-(thickness / 2) - (thickness % 2), -(thickness / 2) - (thickness % 2));
                frame.Width += thickness % 2;
                frame.Height += thickness % 2;
                graphics.DrawRectangle(pen, frame);
            }
        }
    }
}
