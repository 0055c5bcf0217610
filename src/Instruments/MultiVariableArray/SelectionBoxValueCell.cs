/*
 * Draws a combo-box look inside a value cell and, when its content is clicked, places a live
 * ComboBoxControl over that same area as a child of the variable array. ComboBoxRect fixes where
 * the box sits in the cell, GlyphRect puts the drop-down button at its right edge, and
 * GlyphSensitiveRect picks which of the two areas turns the button hot under the mouse. The hover
 * state is kept in one field that mouse moves and mouse leave change, and it is saved with the
 * cell and read back on deserialization.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    [Serializable]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViValueCell))]
    [ClassInterface(ClassInterfaceType.None)]
    public class SelectionBoxValueCell : ValueColumnElement, IViValueCell
    {
        /// <summary>
        /// Hover state of the drop-down button; the themed renderer in DrawEnabled uses it, and it
        /// is serialized under State.
        /// </summary>
        private ComboBoxState state;

        private torneTec.Common.Automation.STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();

        torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants IViValueCell.CellType
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants> delegateToCall = delegate
                    {
                        return ((IViValueCell)this).CellType;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((torneTec.Visualization.Automation.Internal.ICellInternal)this).CellType;
                }
            }
        }

        public override ValueCellTypes CellType => ValueCellTypes.SelectionBox;

        public ComboBoxState CurrentButtonState
        {
            get
            {
                return state;
            }
            set
            {
                // Only a real change invalidates, and only the glyph area, so repeated mouse moves
                // within the same area cause no repaint.
                if (state != value)
                {
                    state = value;
                    Invalidate(GlyphRect);
                }
            }
        }

        public override int PreferredHeight => base.VariableArray.ControlDimensionProvider.TextBoxHeight + 3;

        public override int PreferredWidth => 50;

        private Rectangle ComboBoxRect
        {
            get
            {
                Rectangle bounds = Bounds;
                Rectangle result = new Rectangle(bounds.Left + 1, bounds.Top + 1, bounds.Width - 3, base.VariableArray.ControlDimensionProvider.TextBoxHeight);
                // The box is inset by one pixel at the top and left and is TextBoxHeight high. In
                // a cell more than 4 pixels taller than that, it is centered: a cell height of 30
                // with TextBoxHeight 20 gives an offset of (30 - 20 - 2) / 2 = 4, so the box top
                // lies 5 pixels below the cell top.
                if (bounds.Height > result.Height + 4)
                {
                    result.Offset(0, (bounds.Height - result.Height - 2) / 2);
                }
                return result;
            }
        }

        private Rectangle GlyphRect
        {
            get
            {
                Rectangle comboBoxRect = ComboBoxRect;
                // The glyph is right-aligned in the box. Its left edge lies ComboBoxGlyphWidth
                // plus the 3D border width, less one pixel, left of the box's right edge, and it
                // starts just below the top border.
                return new Rectangle(comboBoxRect.Right - base.VariableArray.ControlDimensionProvider.ComboBoxGlyphWidth - SystemInformation.Border3DSize.Width + 1, comboBoxRect.Top + SystemInformation.BorderSize.Height, base.VariableArray.ControlDimensionProvider.ComboBoxGlyphWidth, base.VariableArray.ControlDimensionProvider.ComboBoxGlyphHeight);
            }
        }

        private Rectangle GlyphSensitiveRect
        {
            get
            {
                // When only listed values are allowed, the whole box turns the button hot;
                // otherwise only the glyph does.
                if (!base.VariableManager.OnlyValuesFromList)
                {
                    return GlyphRect;
                }
                return ComboBoxRect;
            }
        }

        public SelectionBoxValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            state = ComboBoxState.Normal;
        }

        protected SelectionBoxValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            state = info.GetValue<ComboBoxState>("State");
        }

        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);
            Rectangle comboBoxRect = base.VariableArray.RemoveScrollOffset(ComboBoxRect);
            Rectangle glyphRect = base.VariableArray.RemoveScrollOffset(GlyphRect);
            // Both rectangles lose the scroll offset first. Nothing is drawn when the box lies
            // outside the clip area or has no size.
            if (!e.ClipRectangle.IntersectsWith(comboBoxRect) || comboBoxRect.Width <= 0 || comboBoxRect.Height <= 0)
            {
                return;
            }
            // With visual styles available, the themed renderer draws the box and button using the
            // hover state; otherwise the classic path below draws a plain border and button.
            if (ComboBoxRenderer.IsSupported)
            {
                ComboBoxRenderer.DrawTextBox(e.Graphics, comboBoxRect, "DropText", base.VariableArray.FontProvider.NumericInputFont, CurrentButtonState);
                ComboBoxRenderer.DrawDropDownButton(e.Graphics, glyphRect, CurrentButtonState);
                return;
            }
            StringFormat stringFormat = new StringFormat
            {
                Alignment = StringAlignment.Far,
                Trimming = StringTrimming.EllipsisCharacter
            };
            ControlPaint.DrawBorder(e.Graphics, comboBoxRect, SystemColors.ActiveBorder, ButtonBorderStyle.Solid);
            ControlPaint.DrawComboButton(e.Graphics, glyphRect, ButtonState.Normal);
            // Shrinking by one pixel keeps the fill inside the border, and removing the glyph
            // width keeps the right-aligned text clear of the button.
            comboBoxRect.Inflate(-1, -1);
            comboBoxRect.Width -= glyphRect.Width;
            e.Graphics.FillRectangle(SystemBrushes.Window, comboBoxRect);
            e.Graphics.DrawString("DropText", base.VariableArray.FontProvider.NumericInputFont, SystemBrushes.WindowText, comboBoxRect, stringFormat);
        }

        /// <summary>
        /// Removes the part of the box that lies inside the cell from the clip of g, so later
        /// painting through g does not cover it.
        /// </summary>
        public override void ExcludeClipRegion(Graphics g)
        {
            base.ExcludeClipRegion(g);
            Rectangle rect = ComboBoxRect;
            rect.Intersect(Bounds);
            base.VariableArray.RemoveScrollOffset(ref rect);
            g.ExcludeClip(rect);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("SelectionBoxValueCellVersion", 1);
            info.AddValue("State", state);
        }

        public override void OnLButtonDown(MouseEventArgs e)
        {
            base.OnLButtonDown(e);
            // Only a hit on the content creates the editor. The new ComboBoxControl takes the
            // box's position without scroll offset and the box's size, and it becomes a visible
            // child of the variable array, so it lies over the drawn box. Each such click creates
            // another control here.
            if (QueryHitPoint(new Point(e.X, e.Y)) == CellHitTypes.Content)
            {
                Point p = new Point(ComboBoxRect.Left, ComboBoxRect.Top);
                base.VariableArray.RemoveScrollOffset(ref p);
                ComboBoxControl comboBoxControl = new ComboBoxControl(this)
                {
                    Font = base.VariableArray.FontProvider.NumericInputFont,
                    Location = p,
                    Name = "comboBox",
                    Size = new Size(ComboBoxRect.Width, ComboBoxRect.Height)
                };
                comboBoxControl.Parent = base.VariableArray;
                comboBoxControl.Visible = true;
            }
        }

        public override void OnMouseLeave(EventArgs e)
        {
            // Resetting to Normal before the base handler runs keeps the button from staying hot
            // once the mouse has left.
            CurrentButtonState = ComboBoxState.Normal;
            base.OnMouseLeave(e);
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            UpdateButtonState(e);
            base.OnMouseMove(e);
        }

        private void UpdateButtonState(MouseEventArgs e)
        {
            CurrentButtonState = ((!GlyphSensitiveRect.Contains(e.Location)) ? ComboBoxState.Normal : ComboBoxState.Hot);
        }
    }
}
