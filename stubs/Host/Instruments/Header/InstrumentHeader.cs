// Stand-in for the host framework: the header band at the top of an instrument. It lays out its
// visible lines (areas side by side, area lines stacked, text cells left to right) and paints their texts.
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments.Header
{
    [Serializable]
    public class InstrumentHeader
    {
        private const int CellGap = 4;
        private const int LinePadding = 2;

        [NonSerialized]
        private ConnectableInstrument owner;

        [NonSerialized]
        private bool leftButtonPressed;

        public InstrumentHeader(ConnectableInstrument owner)
        {
            this.owner = owner;
        }

        [field: NonSerialized]
        public event EventHandler Click;

        [field: NonSerialized]
        public event EventHandler DoubleClick;

        [field: NonSerialized]
        public event EventHandler RightClick;

        public ConnectableInstrument Owner
        {
            get => this.owner;
            set => this.owner = value;
        }

        public HeaderConfiguration Configuration { get; } = new HeaderConfiguration();

        public HeaderDesign Design { get; } = new HeaderDesign();

        public HeaderLineCollection Lines { get; } = new HeaderLineCollection();

        /// <summary>The header's rectangle from the last SetExtent (height 0 while it is hidden).</summary>
        public Rectangle Bounds { get; private set; }

        /// <summary>An inactive header paints its texts grayed.</summary>
        public bool HeaderActive { get; set; } = true;

        /// <summary>Takes the top of the rectangle for the visible lines and returns the rest.</summary>
        public Rectangle SetExtent(Rectangle rect)
        {
            int height = 0;

            if (this.Configuration.Visible)
            {
                foreach (IHeaderLine line in this.Lines.All)
                {
                    if (line.Configuration.Visible)
                    {
                        height += this.GetLineHeight(line);
                    }
                }
            }

            height = Math.Min(height, Math.Max(0, rect.Height));
            this.Bounds = new Rectangle(rect.X, rect.Y, rect.Width, height);
            return new Rectangle(rect.X, rect.Y + height, rect.Width, rect.Height - height);
        }

        public void Paint(Graphics graphics)
        {
            if (!this.Configuration.Visible || this.Bounds.Height <= 0)
            {
                return;
            }

            Region oldClip = graphics.Clip;
            graphics.SetClip(this.Bounds, System.Drawing.Drawing2D.CombineMode.Intersect);

            int y = this.Bounds.Y;

            foreach (IHeaderLine line in this.Lines.All)
            {
                if (!line.Configuration.Visible)
                {
                    continue;
                }

                Font lineFont = this.GetLineFont(line);
                int x = this.Bounds.X;

                foreach (IArea area in line.Areas.All)
                {
                    int areaWidth = this.Bounds.Width * area.Percentage / 100;
                    int areaY = y;

                    foreach (IAreaLine areaLine in area.Lines.All)
                    {
                        if (!areaLine.Configuration.Visible)
                        {
                            continue;
                        }

                        int cellX = x + CellGap / 2;
                        int areaLineHeight = GetAreaLineHeight(areaLine, lineFont);

                        foreach (IHeaderCell cell in areaLine.Cells.All)
                        {
                            if (cell is ITextCell textCell && cell.Configuration.Visible && textCell.Text.Length > 0)
                            {
                                Font font = GetCellFont(cell, lineFont);
                                Color color = this.HeaderActive ? cell.Design.ForeColor : SystemColors.GrayText;
                                SizeF size = graphics.MeasureString(textCell.Text, font, PointF.Empty, StringFormat.GenericTypographic);

                                using (SolidBrush brush = new SolidBrush(color))
                                {
                                    graphics.DrawString(textCell.Text, font, brush, new PointF(cellX, areaY + LinePadding / 2), StringFormat.GenericTypographic);
                                }

                                cellX += (int)Math.Ceiling(size.Width) + CellGap;
                            }
                        }

                        if (areaLine.Configuration.HasBorder)
                        {
                            graphics.DrawRectangle(SystemPens.ControlDark, x, areaY, areaWidth - 1, areaLineHeight - 1);
                        }

                        areaY += areaLineHeight;
                    }

                    x += areaWidth;
                }

                y += this.GetLineHeight(line);
            }

            graphics.Clip = oldClip;
        }

        public InstrRegionType QueryHitPointEx(Point point)
        {
            return this.Configuration.Visible && this.Bounds.Contains(point) ? InstrRegionType.InstrRegionHeader : InstrRegionType.TestUnknown;
        }

        public void OnLButtonDown(MouseEventArgs e)
        {
            this.leftButtonPressed = this.Bounds.Contains(e.Location);
        }

        public void OnRButtonDown(MouseEventArgs e)
        {
            if (this.Bounds.Contains(e.Location))
            {
                this.RightClick?.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            if (this.leftButtonPressed && e.Button != MouseButtons.Left)
            {
                this.leftButtonPressed = false;
            }
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            if (this.leftButtonPressed && this.Bounds.Contains(e.Location))
            {
                this.Click?.Invoke(this, EventArgs.Empty);
            }

            this.leftButtonPressed = false;
        }

        public void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (this.Bounds.Contains(e.Location))
            {
                this.DoubleClick?.Invoke(this, EventArgs.Empty);
            }
        }

        private static Font GetCellFont(IHeaderCell cell, Font lineFont)
        {
            return !cell.Design.FontParentModeEnabled && cell.Design.Font is not null ? cell.Design.Font : lineFont;
        }

        private static int GetAreaLineHeight(IAreaLine areaLine, Font lineFont)
        {
            int height = lineFont.Height;

            foreach (IHeaderCell cell in areaLine.Cells.All)
            {
                height = Math.Max(height, GetCellFont(cell, lineFont).Height);
            }

            return height + LinePadding;
        }

        private Font GetHeaderFont()
        {
            if (this.Design.Font is not null)
            {
                return this.Design.Font;
            }

            return this.owner?.GlobalProperties.HeaderCaptionFont ?? SystemFonts.DefaultFont;
        }

        private Font GetLineFont(IHeaderLine line)
        {
            return !line.Design.FontParentModeEnabled && line.Design.Font is not null ? line.Design.Font : this.GetHeaderFont();
        }

        private int GetLineHeight(IHeaderLine line)
        {
            Font lineFont = this.GetLineFont(line);
            int height = 0;

            foreach (IArea area in line.Areas.All)
            {
                int areaHeight = 0;

                foreach (IAreaLine areaLine in area.Lines.All)
                {
                    if (areaLine.Configuration.Visible)
                    {
                        areaHeight += GetAreaLineHeight(areaLine, lineFont);
                    }
                }

                height = Math.Max(height, areaHeight);
            }

            return height;
        }
    }
}
