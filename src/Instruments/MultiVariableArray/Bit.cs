using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Represents a single bit within a <see cref="BitfieldValueCell"/>.
    /// </summary>
    [Serializable]
    public class Bit : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Maximum supported Bitfield version.
        /// </summary>
        ///<remarks>
        /// Version history: <br />
        /// 1: 3.0 <br />
        /// 2: 3.2
        /// </remarks>
        public const Int32 CURRENT_BIT_VERSION = 2;


        /// <summary>
        /// Root instance for operations, used for example to access event information.
        /// </summary>
        private readonly BitfieldValueCell owner;

        /// <summary>
        /// Value this bit represents.
        /// </summary>
        private readonly ulong representedValue;

        /// <summary>
        /// Holds whether this bit is set or cleared.
        /// </summary>
        private bool isBitSet;

        /// <summary>
        /// True, when the hot-track border shall be drawn.
        /// </summary>
        private bool showHotTrackBorder;

        /// <summary>
        /// Constructor for a bit (has to be synchronized with <see cref="BitfieldValueCell.InitBits"/>)
        /// </summary>
        /// <param name="owner">Parent bitfield instance.</param>
        /// <param name="representedValue">Value this bit represents.</param>
        public Bit(BitfieldValueCell owner, ulong representedValue)
        {
            // New bits start enabled but read-only, so clicks do nothing until ReadOnly is
            // cleared.
            Enabled = true;
            ReadOnly = true;
            this.owner = owner;
            this.representedValue = representedValue;
            isBitSet = false;
            showHotTrackBorder = false;
        }


        #region Serialization and deserialization

        /// <summary>
        /// Needed for binary deserialzation.
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        protected Bit(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
        {
            owner = info.GetValue<BitfieldValueCell>("Owner");
            isBitSet = info.GetBoolean("IsBitSet");
            Bounds = info.GetValue<Rectangle>("Bounds");
            Enabled = info.GetBoolean("Enabled");
            ReadOnly = info.GetBoolean("ReadOnly");

            // check the versions
            int bitVersion = info.GetInt32("BitVersion");

            // Version 1 saved the value as a 32-bit uint; it is widened so older saves still
            // restore.
            if (bitVersion == 1)
            {
                this.representedValue = Convert.ToUInt64(info.GetValue<uint>("RepresentedValue"));
            }

            // Version 2 and later store the full 64-bit value; an unknown version below 1 leaves
            // the value at zero.
            if (bitVersion >= 2)
            {
                this.representedValue = info.GetValue<ulong>("RepresentedValue");
            }
        }

        #endregion
                
        #region Internal properties

        internal Rectangle Bounds { get; private set; }

        /// <summary>
        /// Holds whether the bit is enabled or not.
        /// </summary>
        internal bool Enabled { get; set; }

        /// <summary>
        /// Holds whether the bit in ReadOnly mode or not.
        /// </summary>
        internal bool ReadOnly { get; set; }

        #endregion

        #region Properties

        private bool ShowHotTrackBorder
        {
            get
            {
                return showHotTrackBorder;
            }

            set
            {
                if (showHotTrackBorder != value)
                {
                    // The old bounds are invalidated so the border is repainted whenever the
                    // hot-track state changes.
                    owner.Invalidate(Bounds);
                    showHotTrackBorder = value;
                }
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Draws the content of this bit instance.
        /// </summary>
        /// <param name="e">Paint arguments.</param>
        public void Draw(PaintEventArgs e)
        {
            // calculate bounds of the rectangles for the two bit state
            int height = Bounds.Height / 2;

            // The bit is split into an upper and a lower half; with a height of 21 each half is 10
            // pixels high and the last pixel row stays unpainted.
            Rectangle upperRectangle = new(
                Bounds.Left,
                Bounds.Top,
                Bounds.Width,
                height);

            Rectangle lowerRectangle = new(
                Bounds.Left,
                Bounds.Top + height,
                Bounds.Width,
                height);

            // Bounds are in content coordinates; removing the scroll offset turns them into the
            // painted coordinates the clip rectangle uses.
            owner.VariableArray.RemoveScrollOffset(ref upperRectangle);

            owner.VariableArray.RemoveScrollOffset(ref lowerRectangle);

            if (e.ClipRectangle.IntersectsWith(upperRectangle) || e.ClipRectangle.IntersectsWith(lowerRectangle))
            {
                if (Enabled)
                {
                    var selectedHighBrush = owner.VariableArray.BrushProvider.BitHighSelected;
                    var selectedLowBrush = owner.VariableArray.BrushProvider.BitLowSelected;

                    Color textColor = owner.Row.UseCustomColors ?
                        owner.Row.ForegroundColor :
                        owner.VariableArray.ColorProvider.BitTextUnselected;
                    if (owner.Row.IsSelected && owner.VariableArray.IsSelectedAsMainItem)
                    {
                        textColor = ReadOnly ? owner.VariableArray.ColorProvider.ReadOnlySelected :
                                               owner.VariableArray.ColorProvider.BitTextSelected;
                    }

                    var textRectangle = upperRectangle;
                    var backgroundRectangle = lowerRectangle;
                    var backgroundBrush = selectedLowBrush;
                    // A set bit shows its number in the lower half and the high brush in the upper
                    // half; a cleared bit the reverse.
                    if (isBitSet) 
                    {
                        textRectangle = lowerRectangle;
                        backgroundRectangle = upperRectangle;
                        backgroundBrush = selectedHighBrush;                        
                    }
                    e.Graphics.FillRectangle(backgroundBrush, backgroundRectangle);

                    // draw text, use (int) cast because Log() delivers a double with "0.00..."
                    int exponent = (int)Math.Log(representedValue, 2);
                    string bitString = exponent.ToString("D");

                    //if the string ("0", "1", "2", ..., "9") is smaller than the value cell, the string is printed
                    Size size = new(Int32.MaxValue, Int32.MaxValue);
                    // The label is drawn only if a two-digit sample fits, so every bit cell shows
                    // or hides its number alike.
                    if ((TextRenderer.MeasureText(e.Graphics, "00", owner.VariableArray.FontProvider.BitFont, size, TextFormatFlags.NoPadding | TextFormatFlags.PreserveGraphicsClipping).Width - 1) <= textRectangle.Width)
                    {
                        TextRenderer.DrawText(e.Graphics, bitString, owner.VariableArray.FontProvider.BitFont,
                            textRectangle, textColor,
                            TextFormatFlags.NoPadding | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }

                    // draw the hotTrack border
                    if (ShowHotTrackBorder && !ReadOnly)
                    {
                        var borderRectangle = Bounds;
                        // Shrinks by one pixel per side; cells only 1 or 2 pixels wide become
                        // empty and are skipped below.
                        borderRectangle.Inflate(-1, -1);
                        // prevent from exceptions thrown in the next operation
                        if (borderRectangle.Width > 0 && borderRectangle.Height > 0)
                        {
                            owner.VariableArray.RemoveScrollOffset(ref borderRectangle);

                            var borderInflateRectangle = borderRectangle;
                            borderInflateRectangle.Inflate(1, 1);
                            borderInflateRectangle.Offset(-1, -1);

                            Brush hotTrackingBorderBrush = new LinearGradientBrush(
                                borderInflateRectangle,
                                owner.VariableArray.ColorProvider.HotTrackingBorderBegin,
                                owner.VariableArray.ColorProvider.HotTrackingBorderEnd,
                                45F);

                            // Small cells get a 1-pixel border grown by one pixel to the top left,
                            // so it is not cut off in the narrow cell.
                            var borderWidth = (borderRectangle.Width < 4 || borderRectangle.Height < 4) ? 1 : 2;
                            if (borderWidth == 1)
                            {
                                borderRectangle = new Rectangle(borderRectangle.Left - 1, borderRectangle.Top - 1, borderRectangle.Width + 1, borderRectangle.Height + 1);
                            }

                            Pen borderPen = new Pen(hotTrackingBorderBrush, borderWidth);
                            e.Graphics.DrawRectangle(borderPen, borderRectangle);
                            // Pen and gradient brush are created on every paint and disposed right
                            // after drawing.
                            borderPen.Dispose();
                            hotTrackingBorderBrush.Dispose();
                        }
                    }
                }
                else
                {
                    // Disabled bits draw each half twice, offset by one pixel, for an embossed
                    // look instead of a label.
                    var lupRectangle = upperRectangle;
                    lupRectangle.Inflate(-1, -1);
                    e.Graphics.FillRectangle(owner.VariableArray.BrushProvider.DisabledLeftUp, lupRectangle);
                    lupRectangle.Offset(1, 1);
                    e.Graphics.FillRectangle(owner.VariableArray.BrushProvider.DisabledRightDown, lupRectangle);

                    lupRectangle = lowerRectangle;
                    lupRectangle.Inflate(-1, -1);
                    e.Graphics.FillRectangle(owner.VariableArray.BrushProvider.DisabledLeftUp, lupRectangle);
                    lupRectangle.Offset(1, 1);
                    e.Graphics.FillRectangle(owner.VariableArray.BrushProvider.DisabledRightDown, lupRectangle);
                }
            }
        }

        /// <devdoc>
        /// see <see cref="ISerializable.GetObjectData"/>
        /// </devdoc>
        public virtual void GetObjectData(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Version info
            info.AddValue("BitVersion", CURRENT_BIT_VERSION);

            // Persistent local variables
            info.AddValue("RepresentedValue", representedValue);
            info.AddValue("Owner", owner);
            info.AddValue("IsBitSet", isBitSet);
            info.AddValue("Bounds", Bounds);
            info.AddValue("Enabled", Enabled);
            info.AddValue("ReadOnly", ReadOnly);
        }

        /// <summary>
        /// Triggered when a mouse button was pressed.
        /// </summary>
        /// <param name="e">MouseEventArgs.</param>
        public bool OnLButtonDown(MouseEventArgs e)
        {
            bool res = false;

            if (Bounds.Contains(e.Location) && Enabled && !ReadOnly)
            {
                res = true;
                // XOR flips only this bit: value 0b1010 with represented value 0b0010 becomes
                // 0b1000.
                ulong valueToWrite = owner.Value ^ representedValue;
                owner.Value = valueToWrite;

                // handle selections
                if (Control.ModifierKeys == Keys.Control)
                {
                    // Control-click toggles the row in a multiple selection; a plain click selects
                    // only this row.
                    if (owner.Row.IsSelected)
                    {
                        owner.Row.Deselect();
                    }
                    else
                    {
                        owner.Row.SelectMulti();
                        owner.IsFocused = true;
                    }
                }
                else
                {
                    owner.Row.Select();
                    owner.IsFocused = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Gets called when the mouse moves outside the bounds.
        /// </summary>
        public void OnMouseLeave()
        {
            ShowHotTrackBorder = false;
        }

        /// <summary>
        /// Triggered when the mouse was moved.
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        public bool OnMouseMove(MouseEventArgs e)
        {
            bool res = false;
            if (Bounds.Contains(e.Location))
            {
                if (!ShowHotTrackBorder)
                {
                    // The cursor is reset only on entering the bit, not on every move inside it.
                    owner.VariableArray.Cursor = Cursors.Default;
                }
                ShowHotTrackBorder = true;
                res = true;
            }
            else
            {
                ShowHotTrackBorder = false;
            }
            return res;
        }

        /// <summary>
        /// Triggered when the right button is pressed.
        /// </summary>
        /// <param name="e">Information about the event.</param>
        public void OnRButtonDown(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Updates the content (setting bounds).
        /// </summary>
        /// <param name="newBounds">New bounds for this optical port.</param>
        public void SetBounds(Rectangle newBounds)
        {
            // Unchanged bounds skip the repaint; otherwise only the new area is invalidated.
            if (!newBounds.Equals(Bounds))
            {
                Bounds = newBounds;
                owner.Invalidate(Bounds);
            }
        }

        /// <summary>
        /// Updates the drawn area corresponding to a new value.
        /// </summary>
        /// <param name="newValue">New value of the variable.</param>
        public void Update(ulong newValue)
        {
            // Any overlap with the represented value counts as set; the repaint happens only when
            // the state changes.
            bool bitState = (newValue & representedValue) != 0;
            if (bitState != isBitSet)
            {
                isBitSet = bitState;
                owner.Invalidate(Bounds);
            }
        }

        #endregion
    }
}
