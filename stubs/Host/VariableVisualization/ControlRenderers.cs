// Stand-in for the host framework: the renderers of a variable visualization (text box with spin
// button, combo box) and the spin button's geometry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Renderer;

namespace torneTec.Visualization.Instruments.VariableVisualization
{
    /// <summary>Draws the value text and a button at the right, and opens the editor.</summary>
    public abstract class ControlRenderer : IVariableVisualization, IVariableVisualization2
    {
        protected ControlRenderer(VariableVisualization owner)
        {
            Owner = owner;
        }

        public Rectangle Position => Owner.Position;

        public bool IsEditing => Owner.EditingControl != null;

        public AlignmentConstants TextAlignment { get; set; }

        protected VariableVisualization Owner { get; }

        /// <summary>Width of the button at the right of the text area.</summary>
        internal abstract int ButtonWidth { get; }

        protected Rectangle ButtonRect => new Rectangle(Position.Right - Math.Min(ButtonWidth, Position.Width), Position.Top, Math.Min(ButtonWidth, Position.Width), Position.Height);

        protected Rectangle TextRect => new Rectangle(Position.Left, Position.Top, Math.Max(Position.Width - ButtonWidth, 0), Position.Height);

        /// <summary>Size of the editing text box: the text area.</summary>
        public Size GetEditBoxSize()
        {
            return TextRect.Size;
        }

        internal bool IsOnButton(Point point)
        {
            return ButtonRect.Contains(point);
        }

        internal void Draw(PaintEventArgs e)
        {
            var textRect = TextRect;
            if (Owner.RangeCheckState == RangeCheckState.Overflow || Owner.RangeCheckState == RangeCheckState.Underflow)
            {
                var color = Owner.RangeCheckState == RangeCheckState.Overflow ? Owner.OverflowColor : Owner.UnderflowColor;
                using (var brush = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(brush, textRect);
                }
            }

            if (!IsEditing)
            {
                var flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.PreserveGraphicsClipping
                    | (TextAlignment == AlignmentConstants.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
                if (Owner.IsReadOnly)
                {
                    var format = new StringFormat
                    {
                        Alignment = TextAlignment == AlignmentConstants.Center ? StringAlignment.Center : StringAlignment.Near,
                        LineAlignment = StringAlignment.Center,
                        FormatFlags = StringFormatFlags.NoWrap,
                        Trimming = StringTrimming.EllipsisCharacter,
                    };
                    DisabledRenderer.DrawDisabledText(e.Graphics, Owner.DisplayString, Owner.Font, Owner.ForegroundLeftUp, Owner.ForegroundRightDown, textRect, format);
                    format.Dispose();
                }
                else
                {
                    var foreColor = Owner.ParentWindow?.Parent?.ForeColor ?? SystemColors.WindowText;
                    TextRenderer.DrawText(e.Graphics, Owner.DisplayString, Owner.Font, textRect, foreColor, flags);
                }
            }

            DrawButton(e.Graphics, ButtonRect);

            if (Owner.IsHot && Position.Width > 1 && Position.Height > 1)
            {
                using (var brush = new LinearGradientBrush(Position, Owner.HotTrackColorBegin, Owner.HotTrackColorEnd, LinearGradientMode.Vertical))
                using (var pen = new Pen(brush))
                {
                    e.Graphics.DrawRectangle(pen, Position.X, Position.Y, Position.Width - 1, Position.Height - 1);
                }
            }
        }

        internal abstract IEditingControl OpenEditor(string text, bool dropDown, bool selectAll);

        internal virtual void OnLButtonDown(Point point)
        {
        }

        internal virtual void OnMouseMove(Point point)
        {
        }

        internal virtual void OnMouseUp(Point point)
        {
        }

        internal virtual void CancelPress()
        {
        }

        protected abstract void DrawButton(Graphics graphics, Rectangle rect);
    }

    /// <summary>The area of the spin button (both arrows).</summary>
    public class SpinButtonItem
    {
        public Rectangle Rect { get; internal set; }
    }

    /// <summary>
    /// Text box with a spin button: a click on the upper (lower) half increments (decrements) the
    /// value by the small increment; dragging vertically on the button steps once per few pixels.
    /// </summary>
    public class AlphaNumericTextBoxVisualization : ControlRenderer
    {
        private const int DragStep = 4;
        private readonly SpinButtonItem spinButton = new SpinButtonItem();
        private bool pressed;
        private bool pressedUp;
        private int lastY;

        public AlphaNumericTextBoxVisualization(VariableVisualization owner)
            : base(owner)
        {
        }

        public SpinButtonItem SpinButton
        {
            get
            {
                spinButton.Rect = ButtonRect;
                return spinButton;
            }
        }

        /// <summary>True while the value is changed by dragging on the spin button.</summary>
        public bool IsCurrentlyDragging { get; private set; }

        internal override int ButtonWidth => 14;

        internal override IEditingControl OpenEditor(string text, bool dropDown, bool selectAll)
        {
            var parent = Owner.ParentWindow?.Parent;
            if (Owner.IsReadOnly || parent == null)
            {
                return null;
            }

            var editor = new EditingTextBox(Owner, text, startedByUser: !selectAll)
            {
                Font = Owner.Font,
                Bounds = new Rectangle(TextRect.Location, GetEditBoxSize()),
                TextAlign = TextAlignment == AlignmentConstants.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left,
                Visible = false,
            };
            parent.Controls.Add(editor);
            editor.BringToFront();
            Owner.OnEditorOpened(editor);
            if (selectAll)
            {
                editor.SelectAll();
            }
            else
            {
                editor.SelectionStart = editor.TextLength;
            }

            return editor;
        }

        internal override void OnLButtonDown(Point point)
        {
            var rect = ButtonRect;
            if (Owner.IsReadOnly || !rect.Contains(point))
            {
                return;
            }

            pressed = true;
            pressedUp = point.Y < rect.Top + (rect.Height / 2);
            lastY = point.Y;
            if (Owner.ParentWindow != null)
            {
                Owner.ParentWindow.Capture = true;
            }

            Owner.BeginUserChange();
            Owner.Invalidate();
        }

        internal override void OnMouseMove(Point point)
        {
            if (!pressed)
            {
                return;
            }

            int distance = lastY - point.Y;
            if (!IsCurrentlyDragging && Math.Abs(distance) >= DragStep)
            {
                if (Owner.ParentWindow != null)
                {
                    Owner.ParentWindow.Cursor = Cursors.HSplit;
                }

                IsCurrentlyDragging = true;
            }

            if (!IsCurrentlyDragging)
            {
                return;
            }

            while (distance >= DragStep)
            {
                Owner.StepValue(up: true);
                lastY -= DragStep;
                distance -= DragStep;
            }

            while (distance <= -DragStep)
            {
                Owner.StepValue(up: false);
                lastY += DragStep;
                distance += DragStep;
            }
        }

        internal override void OnMouseUp(Point point)
        {
            if (!pressed)
            {
                return;
            }

            if (!IsCurrentlyDragging && ButtonRect.Contains(point))
            {
                Owner.StepValue(pressedUp);
            }

            EndPress();
        }

        internal override void CancelPress()
        {
            if (pressed)
            {
                EndPress();
            }
        }

        protected override void DrawButton(Graphics graphics, Rectangle rect)
        {
            if (rect.Width <= 0 || rect.Height < 2)
            {
                return;
            }

            var upper = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height / 2);
            var lower = new Rectangle(rect.X, upper.Bottom, rect.Width, rect.Height - upper.Height);
            var unpressedState = Owner.IsReadOnly ? ButtonState.Inactive : ButtonState.Normal;
            ControlPaint.DrawScrollButton(graphics, upper, ScrollButton.Up, pressed && pressedUp ? ButtonState.Pushed : unpressedState);
            ControlPaint.DrawScrollButton(graphics, lower, ScrollButton.Down, pressed && !pressedUp ? ButtonState.Pushed : unpressedState);
        }

        private void EndPress()
        {
            pressed = false;
            if (IsCurrentlyDragging)
            {
                IsCurrentlyDragging = false;
                if (Owner.ParentWindow != null)
                {
                    Owner.ParentWindow.Cursor = Cursors.Default;
                }
            }

            if (Owner.ParentWindow != null)
            {
                Owner.ParentWindow.Capture = false;
            }

            Owner.EndUserChange();
            Owner.Invalidate();
        }
    }

    /// <summary>Combo box for the texts of an enumeration variable; the arrow drops the list down.</summary>
    public class ComboBoxVisualization : ControlRenderer
    {
        private readonly IReadOnlyList<string> choices;

        public ComboBoxVisualization(VariableVisualization owner, IReadOnlyList<string> choices)
            : base(owner)
        {
            this.choices = choices;
        }

        public Size ArrowSize => new Size(ButtonWidth, Position.Height);

        internal IReadOnlyList<string> Choices => choices;

        internal override int ButtonWidth => SystemInformation.VerticalScrollBarWidth;

        internal override IEditingControl OpenEditor(string text, bool dropDown, bool selectAll)
        {
            var parent = Owner.ParentWindow?.Parent;
            if (Owner.IsReadOnly || parent == null)
            {
                return null;
            }

            var editor = new EditingComboBox(Owner, choices, Owner.DisplayString, dropDown)
            {
                Font = Owner.Font,
                Bounds = Position,
                Visible = false,
            };
            parent.Controls.Add(editor);
            editor.BringToFront();
            Owner.OnEditorOpened(editor);
            return editor;
        }

        internal override void OnLButtonDown(Point point)
        {
            if (!Owner.IsReadOnly && ButtonRect.Contains(point) && !IsEditing)
            {
                Owner.StartEditingExtended();
            }
        }

        protected override void DrawButton(Graphics graphics, Rectangle rect)
        {
            if (rect.Width > 0 && rect.Height > 0)
            {
                ControlPaint.DrawComboButton(graphics, rect, Owner.IsReadOnly ? ButtonState.Inactive : ButtonState.Normal);
            }
        }
    }
}
