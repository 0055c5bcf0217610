using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// A cell that displays and handles the slider control of the array row.
    /// </summary>
    [Serializable, ComVisible(true)]
    [ComDefaultInterface(typeof(IViSliderCell))]
    [ClassInterface(ClassInterfaceType.None)]
    public class SliderValueCell : LinearScaleValueCell, IViSliderCell, ICancelModeReceiver, ISliderCellInternal
    {
        private const int ThumbWidth = 6;

        private bool thumbCaptured = false;

        /// <summary>
        /// Creates a new instance of the <see cref="SliderValueCell"/> class.
        /// </summary>
        /// <param name="owner">The MultiVarArray that is the owner of this cell.</param>
        /// <param name="owningRow">The row that is the owner of this cell.</param>
        /// <param name="owningCol">THe col this cell belongs to.</param>
        public SliderValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SliderValueCell"/> class from a serialized cell.
        /// </summary>
        /// <param name="info">The data that belong to the serialized cell.</param>
        /// <param name="context">The context in which the cell was serialized.</param>
        public SliderValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
        #region Base Implementation
        /// <summary>
        /// Gets the cell type.
        /// </summary>
        public override ValueCellTypes CellType
        {
            get
            {
                return ValueCellTypes.Slider;
            }
        }


        /// <summary>
        /// Gets the hot area at the right edge of the left slidebar part.
        /// </summary>
        internal Rectangle HotRect
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the new states of the cell so derived types can add special states.
        /// </summary>
        protected override CellStates CellState
        {
            get
            {
                CellStates state = base.CellState;

                // While this cell holds the internal mouse capture, its hover/pressed state is
                // suppressed so the drag does not repaint it as highlighted.
                if (VariableArray.CapturedMouseReceiver == this)
                {
                    state = CellStates.None;
                }

                return state;
            }

            set
            {
                base.CellState = value;
            }
        }

        /// <summary>
        /// Gets the rectangle of the over/ underflow indicator.
        /// </summary>
        protected override Rectangle OverflowRect
        {
            get
            {
                // The overflow indicator is a square as tall as the slidebar, set 3 pixels in from
                // the right end; the underflow indicator mirrors it 3 pixels in from the left.
                return new Rectangle(CompleteSlideBar.Right - CompleteSlideBar.Height - 3, CompleteSlideBar.Top, CompleteSlideBar.Height, CompleteSlideBar.Height);
            }
        }

        /// <summary>
        /// Gets the area of the over/ underflow indicator.
        /// </summary>
        protected override Rectangle UnderflowRect
        {
            get
            {
                return new Rectangle(CompleteSlideBar.Left + 3, CompleteSlideBar.Top, CompleteSlideBar.Height, CompleteSlideBar.Height);
            }
        }

        /// <summary>
        /// Cancel the actual actions that the object takes.
        /// </summary>
        public void CancelOperation()
        {
            // An aborted drag still raises the end event so listeners that saw the start event get
            // a matching end; the flag is cleared either way.
            if (thumbCaptured) OnEndValueChangeInternal(this, EventArgs.Empty);
            thumbCaptured = false;
        }

        /// <summary>
        /// Draws the value when the cell state is enabled( the variable is available)
        /// </summary>
        /// <param name="e">The Paint event of the window used to paint the contents.</param>
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);

            //do not draw the slider when the data cannot be shown
            if (!ValueAvailable)
            {
                return;
            }

            // abort drawing the slider
            // if there is no variable
            if (VariableManager == null || VariableManager.ReadOnly)
            {
                return;
            }

            Rectangle rt = LeftSlideBarPart;

            //Hot area
            e.Graphics.FillRectangle(SystemBrushes.ControlDarkDark, HotRect);
            // A light line one pixel inside the right edge of the left part, shortened by a pixel
            // at the top and two at the bottom, sets the edge off from the dark hot area.
            e.Graphics.DrawLine(SystemPens.ControlLight, new Point(rt.Right - 1, rt.Top + 1), new Point(rt.Right - 1, rt.Bottom - 2));
        }

        /// <summary>
        /// Saves a cell to a SerializationInfo object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            //Also save the version of this cell
            info.AddValue("SliderValueCellVersion", 1);
        }
        /// <summary>
        /// This method is called every time the left mouse button is pressed.
        /// </summary>
        /// <param name="e">The location of the mouse pointer.</param>
        public override void OnLButtonDown(MouseEventArgs e)
        {
            base.OnLButtonDown(e);
            // The drag starts when the variable is writable or when it is not connected; a
            // read-only variable that is connected never captures the thumb.
            if ((!this.VariableManager.ReadOnly) || (!this.VariableManager.IsConnected))
            {
                // Here the MultiVarArray-Window gets the Capture.
                thumbCaptured = true;
                VariableArray.SetInternalCapture(this);

                OnStartValueChangeInternal(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles a double click on the cell.
        /// </summary>
        /// <param name="e">An object containing data about the double click event.</param>
        public override void OnMouseDoubleClick(MouseEventArgs e)
        {

            if (CompleteSlideBar.Contains(e.Location))
            {
                //Only fire a value change event if the value actually changed
                if (((IValueAccessAsDouble)VariableManager).IsSupported)
                {
                    double val = ((IValueAccessAsDouble)VariableManager).Value;
                    ((IValueAccessAsDouble)VariableManager).Value = Painter.ValueByHorizontalPosition(e.X - VariableArray.HorizontalScrollValue);
                    // The value is read back after the write rather than compared to the computed
                    // position, so a variable that clamps or rounds the value and ends up
                    // unchanged raises no change event.
                    if (Math.Abs(((IValueAccessAsDouble)VariableManager).Value - val) > double.Epsilon)
                    {
                        OnValueChangeInternal(this, EventArgs.Empty);
                    }
                }
            }
            else
            {
                base.OnMouseDoubleClick(e);
            }
        }

        /// <summary>
        /// Handles the changes the mouse introduces.
        /// </summary>
        /// <param name="e">The mouse positon when the mouse moves.</param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            if (thumbCaptured)
            {
                // Dragging only writes values when the variable supports double access; otherwise
                // the drag still captures the mouse and fires start and end events, but no value
                // changes.
                if (((IValueAccessAsDouble)VariableManager).IsSupported)
                {
                    ((IValueAccessAsDouble)VariableManager).Value = Painter.ValueByHorizontalPosition(e.X - VariableArray.HorizontalScrollValue);

                    // Unlike the double-click path, every move during a drag raises a change
                    // event, even when the value stays the same.
                    OnValueChangeInternal(this, EventArgs.Empty);
                }
            }

            // HotRect is kept in unscrolled cell coordinates, so the scroll offsets are added back
            // before comparing with the mouse location.
            Rectangle scrolledArea = new Rectangle(HotRect.Left + VariableArray.HorizontalScrollValue,
                HotRect.Y + VariableArray.VerticalScrollValue,
                HotRect.Width, HotRect.Height);
            // The split cursor is shown only for a writable variable; otherwise the base class
            // picks the cursor.
            if ((scrolledArea.Contains(e.Location)) && (!this.VariableManager.ReadOnly))
            {
                VariableArray.Cursor = Cursors.VSplit;
            }


            else
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// This method is called every time the left mouse button is released.
        /// </summary>
        /// <param name="e">The location of the mouse pointer.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // The capture is released and the end event raised only if this cell started a drag,
            // so a mouse-up without a prior press in this cell does nothing here.
            if (thumbCaptured)
            {
                thumbCaptured = false;
                VariableArray.ReleaseInternalCapture();
                OnEndValueChangeInternal(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recalculates the rectangles of the different parts of the slidebar.
        /// </summary>
        protected override void RecalculateSlideBarRects()
        {
            base.RecalculateSlideBarRects();

            // The hot area follows the left slidebar part, so it has to be rebuilt after every
            // layout change.
            UpdateHotRect();
        }

        /// <summary>
        /// Handles the changes of the thumb position.
        /// </summary>
        /// <param name="oldPixelPos">The old pixel position of the thumb.</param>
        /// <param name="newPixelPos">Hte new pixel position of the thumb.</param>
        protected override void ThumbPositionChanged(int oldPixelPos, int newPixelPos)
        {
            base.ThumbPositionChanged(oldPixelPos, newPixelPos);

            // The left slidebar part ends at the thumb, so the hot area is rebuilt before the
            // repaint area is worked out.
            UpdateHotRect();

            // The repaint strip spans both thumb positions plus 3 pixels on each side, which
            // covers the 5-pixel hot area around each position. For a move from 40 to 50 the strip
            // starts at 37 and is 16 pixels wide.
            Rectangle updateArea = new Rectangle(Math.Min(newPixelPos, oldPixelPos) - 3, LeftSlideBarPart.Top,
                Math.Abs(newPixelPos - oldPixelPos) + 6, LeftSlideBarPart.Height);
            Rectangle scrolledArea = new Rectangle(updateArea.X + VariableArray.HorizontalScrollValue,
                updateArea.Y + VariableArray.VerticalScrollValue,
                updateArea.Width, updateArea.Height);
            // Invalidate receives the area shifted by the scroll offsets, matching the scrolled
            // space used for mouse hit testing.
            Invalidate(scrolledArea);
        }

        /// <summary>
        /// Automation calls can arrive on any thread; this invoker moves each one onto the STA
        /// thread that owns the cell.
        /// </summary>
        private STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();


        VariableArrayCellTypeConstants IViSliderCell.CellType
        {
            get
            {
                // When called off the STA thread, the same member is called again through the
                // invoker, so the work below always runs on the owning thread.
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call<VariableArrayCellTypeConstants>(delegate () { return ((IViSliderCell)this).CellType; });

                // The automation flag stays set for the whole access, including when the
                // invalid-object exception is thrown, because the using block disposes it on every
                // path.
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((ICellInternal)this).CellType;
                    }
                    // A cell that is no longer valid reports a COMException to the automation
                    // client rather than returning stale data.
                    throw new COMException("Object is invalid.");
                }
            }
        }

        double IViSliderCell.MaxConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call<double>(delegate () { return ((IViSliderCell)this).MaxConverted; });

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((ILinearScaleCellInternal)this).MaxConverted;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                    m_STAInvoker.Call<double>(delegate (double newValue) { ((IViSliderCell)this).MaxConverted = newValue; }, value);

                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ILinearScaleCellInternal)this).MaxConverted = value;
                            return;
                        }
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        double IViSliderCell.MaxSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call<double>(delegate () { return ((IViSliderCell)this).MaxSource; });

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((ILinearScaleCellInternal)this).MaxSource;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                    m_STAInvoker.Call<double>(delegate (double newValue) { ((IViSliderCell)this).MaxSource = newValue; }, value);

                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ILinearScaleCellInternal)this).MaxSource = value;
                            return;
                        }
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        double IViSliderCell.MinConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call<double>(delegate () { return ((IViSliderCell)this).MinConverted; });

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((ILinearScaleCellInternal)this).MinConverted;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                    m_STAInvoker.Call<double>(delegate (double newValue) { ((IViSliderCell)this).MinConverted = newValue; }, value);

                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ILinearScaleCellInternal)this).MinConverted = value;
                            return;
                        }
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        double IViSliderCell.MinSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call<double>(delegate () { return ((IViSliderCell)this).MinSource; });

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((ILinearScaleCellInternal)this).MinSource;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                    m_STAInvoker.Call<double>(delegate (double newValue) { ((IViSliderCell)this).MinSource = newValue; }, value);

                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ILinearScaleCellInternal)this).MinSource = value;
                            return;
                        }
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IViSliderCell.UseVariableRange
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                    return m_STAInvoker.Call<bool>(delegate () { return ((IViSliderCell)this).UseVariableRange; });

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((ILinearScaleCellInternal)this).UseVariableRange;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                    m_STAInvoker.Call<bool>(delegate (bool newValue) { ((IViSliderCell)this).UseVariableRange = newValue; }, value);

                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((ILinearScaleCellInternal)this).UseVariableRange = value;
                            return;
                        }
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }


        /// <summary>
        /// Updates the hot area at the right edge of the left slidebar part.
        /// </summary>
        private void UpdateHotRect()
        {
            Rectangle rt = LeftSlideBarPart;
            // The hot area is 5 pixels wide, starting 3 pixels left of the right edge of the left
            // part; for a right edge of 100 it covers x 97 to 101.
            HotRect = new Rectangle(rt.Right - 3, rt.Top, 5, rt.Height);
        }
        #endregion
    }
}
