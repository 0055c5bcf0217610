/*
 * Shows, in a variable array row, whether the row's value lies inside its range by drawing a
 * triangle that points up for overflow and down for underflow, and exposes that row's range bounds
 * to COM automation. The range data lives in one RangeCheckObject stored on the owning
 * VariableRow, so every RangeCheckCell in a row reads and writes the same object through
 * RangeChecker. Automation calls enter through the explicit IViRangeCheckCell members, which move
 * onto the STA thread, check that the array is still valid and then forward to the
 * IRangeBaseInternal members, which pass non-NaN values on to the shared object. Range-state
 * changes reach the cell through RangeCheckStateChanged, which only repaints it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.Renderer;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    [Serializable]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViRangeCheckCell))]
    [ClassInterface(ClassInterfaceType.None)]
    public class RangeCheckCell : ValueCell, IViRangeCheckCell, IRangeCheckOwner, IComparable, IRangeCheckCellInternal, IRangeBaseVariableDependentInternal, IRangeBaseInternal, ICellInternal
    {
        /// <summary>
        /// Each automation member below asks this invoker whether the call must move to the STA
        /// thread. If so, the member wraps a call to itself in a delegate and returns what Call
        /// produces, so the real work runs in that second, marshalled pass.
        /// </summary>
        private torneTec.Common.Automation.STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();

        VariableArrayCellTypeConstants IViRangeCheckCell.CellType
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<VariableArrayCellTypeConstants> delegateToCall = delegate
                    {
                        return ((IViRangeCheckCell)this).CellType;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                // The automation flag marks the work inside as a client call for as long as the
                // using block lasts. A VariableArray that is no longer valid makes the member
                // throw a COMException before the row is touched.
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((ICellInternal)this).CellType;
                }
            }
        }

        /// <summary>
        /// The automation properties from here on follow the CellType pattern: marshal if needed,
        /// set the flag, check validity, then forward to the matching internal interface member.
        /// </summary>
        double IViRangeCheckCell.RangeMaxConverted
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> delegateToCall = delegate
                    {
                        return ((IViRangeCheckCell)this).RangeMaxConverted;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((IRangeBaseInternal)this).RangeMaxConverted;
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> delegateToCall = delegate
                    {
                        ((IViRangeCheckCell)this).RangeMaxConverted = value;
                    };
                    this.m_STAInvoker.Call(delegateToCall, value);
                    return;
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IRangeBaseInternal)this).RangeMaxConverted = value;
                }
            }
        }

        double IViRangeCheckCell.RangeMaxSource
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> delegateToCall = delegate
                    {
                        return ((IViRangeCheckCell)this).RangeMaxSource;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((IRangeBaseInternal)this).RangeMaxSource;
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> delegateToCall = delegate
                    {
                        ((IViRangeCheckCell)this).RangeMaxSource = value;
                    };
                    this.m_STAInvoker.Call(delegateToCall, value);
                    return;
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IRangeBaseInternal)this).RangeMaxSource = value;
                }
            }
        }

        double IViRangeCheckCell.RangeMinConverted
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> delegateToCall = delegate
                    {
                        return ((IViRangeCheckCell)this).RangeMinConverted;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((IRangeBaseInternal)this).RangeMinConverted;
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> delegateToCall = delegate
                    {
                        ((IViRangeCheckCell)this).RangeMinConverted = value;
                    };
                    this.m_STAInvoker.Call(delegateToCall, value);
                    return;
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IRangeBaseInternal)this).RangeMinConverted = value;
                }
            }
        }

        double IViRangeCheckCell.RangeMinSource
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> delegateToCall = delegate
                    {
                        return ((IViRangeCheckCell)this).RangeMinSource;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((IRangeBaseInternal)this).RangeMinSource;
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> delegateToCall = delegate
                    {
                        ((IViRangeCheckCell)this).RangeMinSource = value;
                    };
                    this.m_STAInvoker.Call(delegateToCall, value);
                    return;
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IRangeBaseInternal)this).RangeMinSource = value;
                }
            }
        }

        bool IViRangeCheckCell.UseVariableRange
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> delegateToCall = delegate
                    {
                        return ((IViRangeCheckCell)this).UseVariableRange;
                    };
                    return this.m_STAInvoker.Call(delegateToCall);
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    return ((IRangeBaseVariableDependentInternal)this).UseVariableRange;
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool> delegateToCall = delegate
                    {
                        ((IViRangeCheckCell)this).UseVariableRange = value;
                    };
                    this.m_STAInvoker.Call(delegateToCall, value);
                    return;
                }
                using (new torneTec.Common.Automation.AutomationFlag(automationClientCall: true))
                {
                    if (!base.VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IRangeBaseVariableDependentInternal)this).UseVariableRange = value;
                }
            }
        }

        /// <summary>
        /// The object lives on the VariableRow, not on the cell, so assigning it here replaces it
        /// for every cell of that row. Row must be a VariableRow, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public RangeCheckObject RangeChecker
        {
            get
            {
                return ((VariableRow)base.Row).RangeChecker;
            }
            set
            {
                ((VariableRow)base.Row).RangeChecker = value;
            }
        }

        /// <summary>
        /// Reads through RangeChecker, so it throws NullReferenceException while the row has no
        /// range check object.
        /// </summary>
        [Browsable(false)]
        public RangeCheckState RangeCheckState => RangeChecker.RangeCheckState;

        [Browsable(false)]
        public bool UseVariableRange
        {
            get
            {
                return RangeChecker.UseVariableRange;
            }
            // Notifications for all four bound names are raised after the new flag is stored,
            // because the values shown for them can change along with it.
            set
            {
                RangeChecker.UseVariableRange = value;
                OnPropertyChanged("MinSrc");
                OnPropertyChanged("MaxSrc");
                OnPropertyChanged("MinConv");
                OnPropertyChanged("MaxConv");
            }
        }

        /// <summary>
        /// Constant reported through the automation CellType getter above.
        /// </summary>
        VariableArrayCellTypeConstants ICellInternal.CellType => VariableArrayCellTypeConstants.vactRangeCheck;

        /// <summary>
        /// NaN writes are dropped, so the stored bound keeps its previous value. For example,
        /// setting RangeMaxConverted to double.NaN leaves the maximum as it was, while any other
        /// double, infinities included, is passed on. The other three bound setters below behave
        /// the same way.
        /// </summary>
        double IRangeBaseInternal.RangeMaxConverted
        {
            get
            {
                return ((IRangeBaseInternal)RangeChecker).RangeMaxConverted;
            }
            set
            {
                if (!double.IsNaN(value))
                {
                    ((IRangeBaseInternal)RangeChecker).RangeMaxConverted = value;
                }
            }
        }

        double IRangeBaseInternal.RangeMaxSource
        {
            get
            {
                return ((IRangeBaseInternal)RangeChecker).RangeMaxSource;
            }
            set
            {
                if (!double.IsNaN(value))
                {
                    ((IRangeBaseInternal)RangeChecker).RangeMaxSource = value;
                }
            }
        }

        double IRangeBaseInternal.RangeMinConverted
        {
            get
            {
                return ((IRangeBaseInternal)RangeChecker).RangeMinConverted;
            }
            set
            {
                if (!double.IsNaN(value))
                {
                    ((IRangeBaseInternal)RangeChecker).RangeMinConverted = value;
                }
            }
        }

        double IRangeBaseInternal.RangeMinSource
        {
            get
            {
                return ((IRangeBaseInternal)RangeChecker).RangeMinSource;
            }
            set
            {
                if (!double.IsNaN(value))
                {
                    ((IRangeBaseInternal)RangeChecker).RangeMinSource = value;
                }
            }
        }

        /// <summary>
        /// Routes through the public UseVariableRange so that automation writes raise the same four
        /// change notifications.
        /// </summary>
        bool IRangeBaseVariableDependentInternal.UseVariableRange
        {
            get
            {
                return UseVariableRange;
            }
            set
            {
                UseVariableRange = value;
            }
        }

        /// <summary>
        /// In a 20 by 20 cell, the 3-pixel inset in DrawEnabled leaves a 14-pixel square for the
        /// marker.
        /// </summary>
        public override int PreferredHeight => 20;

        public override int PreferredWidth => 20;

        public RangeCheckCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            // A range check object supplied by the variable manager takes precedence, then the one
            // the row's cells already share; a new one is created only when neither exists. The
            // row is passed as the owner, so the row must also implement IRangeCheckOwner.
            RangeChecker = VariableManagerRangeCheck ?? RangeChecker ?? new RangeCheckObject((IRangeCheckOwner)Row, owner.ModifiedReceiver);
            // Initialization runs on whichever object was chosen, including one the row already
            // shares, so the same object can be initialized once per cell.
            RangeChecker.InitRangeCheckObject();
        }

        public RangeCheckCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Range data is read only from version 1 data; for any other version number, the rest
            // of this constructor is skipped.
            if (info.GetInt32("RangeCheckCellVersion") != 1)
            {
                return;
            }
            // A range check object from the variable manager is put on the row, as in the normal
            // constructor.
            if (VariableManagerRangeCheck != null)
            {
                RangeChecker = VariableManagerRangeCheck;
                RangeChecker.InitRangeCheckObject();
            }
            // The row's object is shared, so only the first deserialized cell of a row that has
            // none yet reads RangeCheckCore from the stream. Later cells find it set and skip this
            // step.
            if (((VariableRow)Row).RangeChecker == null)
            {
                ((VariableRow)Row).RangeChecker = info.GetValue<RangeCheckObject>("RangeCheckCore");
                ((VariableRow)Row).RangeChecker.InitRangeCheckObject();
            }
        }

        /// <summary>
        /// Orders cells by range-check state, so sorting groups rows by state; the enum difference
        /// is the result, e.g. states with underlying values 2 and 1 give 1. Anything that is not a
        /// RangeCheckCell, null included, compares as less (-1).
        /// </summary>
        public int CompareTo(object obj)
        {
            int result = -1;
            RangeCheckCell rangeCheckCell = obj as RangeCheckCell;
            if (rangeCheckCell != null)
            {
                result = RangeCheckState - rangeCheckCell.RangeCheckState;
                // Ties are broken by ordinal comparison of the variable display names, but only
                // when both cells have a variable manager; otherwise the tie stays 0.
                if (result == 0 && VariableManager != null && rangeCheckCell.VariableManager != null)
                {
                    result = string.CompareOrdinal(VariableManager.DisplayName, rangeCheckCell.VariableManager.DisplayName);
                }
            }
            return result;
        }

        /// <summary>
        /// A Valid state draws nothing beyond the base cell; any other state draws a triangle
        /// inside a square centered in the inset cell area.
        /// </summary>
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);
            if (RangeChecker.RangeCheckState == RangeCheckState.Valid)
            {
                return;
            }
            Rectangle rectangle = Bounds;
            rectangle.Inflate(-3, -3);
            rectangle.Offset(-1, -1);
            // The inset rectangle is squared around its center. An area 24 wide and 14 high, for
            // example, gives a horizontal offset of (24 - 14) / 2 = 5 and a 14 by 14 square
            // starting 5 pixels further right.
            if (rectangle.Height != rectangle.Width)
            {
                if (rectangle.Height < rectangle.Width)
                {
                    int horizontalOffset = (rectangle.Width - rectangle.Height) / 2;
                    rectangle = new Rectangle(rectangle.Left + horizontalOffset, rectangle.Top, rectangle.Height, rectangle.Height);
                }
                else
                {
                    int verticalOffset = (rectangle.Height - rectangle.Width) / 2;
                    rectangle = new Rectangle(rectangle.Left, rectangle.Top + verticalOffset, rectangle.Width, rectangle.Width);
                }
            }
            // The scroll offset is removed before the points are computed, so the points match the
            // painted position.
            base.VariableArray.RemoveScrollOffset(ref rectangle);
            Color rangeCheckColor = Color.Black;
            // All three Y values start at the vertical center. States other than Overflow and
            // Underflow keep them there, which gives a flat shape drawn in black.
            float apexY = (rectangle.Top + rectangle.Bottom) / 2f;
            float leftBaseY = apexY;
            float rightBaseY = apexY;
            float centerX = (rectangle.Left + rectangle.Right) / 2f;
            switch (RangeChecker.RangeCheckState)
            {
                // Overflow puts the apex at the top and the base along the bottom, so the triangle
                // points up; Underflow mirrors this to point down. In both cases the color also
                // depends on whether the row is selected.
                case RangeCheckState.Overflow:
                    apexY = rectangle.Top;
                    leftBaseY = rectangle.Bottom;
                    rightBaseY = rectangle.Bottom;
                    rangeCheckColor = ((!Row.IsSelected) ? base.VariableArray.ColorProvider.OverflowUnselected : base.VariableArray.ColorProvider.OverflowSelected);
                    break;
                case RangeCheckState.Underflow:
                    apexY = rectangle.Bottom;
                    leftBaseY = rectangle.Top;
                    rightBaseY = rectangle.Top;
                    rangeCheckColor = ((!Row.IsSelected) ? base.VariableArray.ColorProvider.UnderflowUnselected : base.VariableArray.ColorProvider.UnderflowSelected);
                    break;
            }
            PointF[] points = new PointF[3]
            {
                new PointF(centerX, apexY),
                new PointF(rectangle.Left, leftBaseY),
                new PointF(rectangle.Right, rightBaseY)
            };
            // Only the bounding rectangle handed to ShadedDrawer is grown by one pixel per side
            // and moved up and left by one; the triangle points keep their positions.
            rectangle.Inflate(1, 1);
            rectangle.Offset(-1, -1);
            ShadedDrawer.DrawPolygon(e, rectangle, points, rangeCheckColor);
        }

        public override string GetDisplayName()
        {
            return Resources.RangeCheckColumn;
        }

        /// <summary>
        /// Only a version marker is added on top of the base data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("RangeCheckCellVersion", 2);
        }

        /// <summary>
        /// Repaints the cell so that DrawEnabled draws the marker for the new state.
        /// </summary>
        public void RangeCheckStateChanged()
        {
            Invalidate();
        }

        public override string ToString()
        {
            return Resources.VARIABLEARRAY_CLASSNAME_RANGECHECKCELL;
        }

        /// <summary>
        /// Null means this cell offers no context menu entries of its own.
        /// </summary>
        protected internal override ContextMenuStrip GetCellSpecificContextMenuTopLevel()
        {
            return null;
        }

        /// <summary>
        /// Left empty so that the base refresh handling does not run for this cell.
        /// </summary>
        protected override void RefreshDisplay(object sender, EventArgs e)
        {
        }
    }
}
