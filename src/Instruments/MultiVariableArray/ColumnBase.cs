/*
 * Serves as the abstract base for one column of the multi-variable array: it stores the column's
 * unscrolled left position and width, owns its header cell, and raises LeftChanged, WidthChanged
 * and PropertyChanged when these change. Each IViColumn member either re-enters itself through the
 * STAInvoker, or checks IsValid and delegates to an explicit IColumnInternal or IZOrderInternal
 * member that works on the owner's Columns collection. A new column sets its fields, creates its
 * header through CreateHeaderCell, and then hooks WidthChanged to the collection. A deserialized
 * column restores its fields and header, and OnDeserialization adds that hook; Dispose removes it
 * and disposes the header.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.Serialization;
using torneTec.Visualization.Renderer;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Automation;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Base class for the columns of a Variable Array Control.
    /// </summary>
    [Serializable]
    public abstract class ColumnBase : MvaElement, IViColumn, IColumn, INotifyPropertyChanged, IClipRegionProvider, IMenuProvider, IColumnInternal, IZOrderInternal
    {
        /// <summary>
        /// Each instance has its own invoker. When it reports InvokeRequired, the automation
        /// members build a delegate to themselves by name and hand it to Call instead of running
        /// their body directly.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region members

        /// <summary>
        /// Created once by the constructor or restored by the serialization constructor, and
        /// disposed together with the column in Dispose.
        /// </summary>
        private readonly ColHeaderCell columnHeader;

        /// <summary>
        /// Kept in unscrolled coordinates; Draw and ExcludeClipRegion subtract the horizontal
        /// scroll offset before painting.
        /// </summary>
        private int left;

        /// <summary>
        /// The Width setter keeps this within 0..100000, but the serialization constructor assigns
        /// the stored value without that check.
        /// </summary>
        private int width;

        #endregion members

        #region initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnBase"/> class.
        /// </summary> 
        protected ColumnBase(MultiVarArray owner)
            : base(owner)
        {
            left = 0;
            // DefaultWidth is abstract and is read here in the base constructor, so a derived
            // override runs before the derived constructor body and must not depend on derived
            // fields.
            width = DefaultWidth;

            // The ColHeaderCell constructor subscribes to this column's PropertyChanged, so width
            // changes reach the header as a "ColumnWidth" notification; the header must exist
            // before any Width change can be raised.
            columnHeader = CreateHeaderCell();

            // Runs after the header exists and requires VariableArray.Columns to be available
            // while the column is being constructed.
            InitColumnBase();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnBase"/> class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ColumnBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The WidthChanged hook is not added here; OnDeserialization adds it after all members
            // are restored.
            left = info.GetInt32("Left");
            width = info.GetInt32("Width");

            columnHeader = info.GetValue<ColHeaderCell>("Header");
        }

        #endregion initialization

        #region events

        /// <summary>
        /// Event, that is fired, if the left position was changed.
        /// </summary>
        public event EventHandler LeftChanged;

        /// <summary>
        /// Occurs when a property of the column changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event, that is fired, if the width was changed.
        /// </summary>
        public event EventHandler WidthChanged;

        #endregion events

        #region abstract members

        /// <summary>
        /// Gets the default width of a new column.
        /// </summary>
        public abstract int DefaultWidth
        {
            get;
        }

        /// <summary>
        /// Gets the description of the column.
        /// </summary>
        public abstract string Description
        {
            get;
        }

        /// <summary>
        /// Creates the cell of this column for the given row.
        /// </summary>
        /// <param name="row">The row that holds the cell.</param>
        /// <returns></returns>
        internal abstract GridCell CreateCell(Row row);

        #endregion abstract members

        #region properties

        /// <summary>
        /// Gets the column header.
        /// </summary>
        public ColHeaderCell Header
        {
            get
            {
                return columnHeader;
            }
        }

        /// <summary>
        /// Gets the left position of the column.
        /// </summary>
        public int Left
        {
            get
            {
                return left;
            }
            set
            {
                // The test compares the raw value before clamping, so setting -5 while left is
                // already 0 passes it, stores 0 and still raises the events.
                if (left != value)
                {
                    // Negative positions become 0. There is no upper bound, unlike Width.
                    left = Math.Max(0, value);
                    // Order: LeftChanged first, then the owner is marked modified, then
                    // PropertyChanged("Left").
                    LeftChanged?.Invoke(this, EventArgs.Empty);
                    VariableArray.SetModified();
                    OnPropertyChanged("Left");
                }
            }
        }

        /// <summary>
        /// Gets or sets the right position of the column.
        /// </summary>
        public int Right
        {
            get
            {
                // Derived from left and width; for example, left 30 and width 120 give 150.
                return left + width;
            }
            set
            {
                // Moves the right edge by resizing, never by moving Left. With Left 30, setting
                // Right to 200 gives Width 170, and any value below Left gives a negative width
                // that the setter clamps to 0.
                Width = value - Left;
            }
        }

        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                // at least 0, maximum 100.000
                value = Math.Max(0, value);
                // For example, -5 becomes 0 and 250000 becomes 100000.
                value = Math.Min(100000, value);

                // The test runs after clamping, so assigning a value that clamps to the current
                // width raises no events.
                if (width != value)
                {
                    width = value;
                    // The collection's ColumnWidthChanged handler, hooked in InitColumnBase,
                    // receives this event. The header cell turns the later
                    // PropertyChanged("Width") into "ColumnWidth".
                    WidthChanged?.Invoke(this, EventArgs.Empty);
                    VariableArray.SetModified();
                    OnPropertyChanged("Width");
                }
            }
        }

        #endregion properties

        #region IViColumn implementation

        /// <summary>
        /// Every IViColumn member follows the same pattern. If a thread switch is required, it goes
        /// through the invoker. Otherwise it runs inside an AutomationFlag scope, checks IsValid,
        /// and either forwards to the internal implementation or throws a COMException.
        /// </summary>
        VariableArrayColumnTypeConstants IViColumn.ColumnType
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string must be the exact name of the explicit interface member: the
                    // namespace-qualified interface name plus the accessor name. If it does not
                    // match, Delegate.CreateDelegate throws ArgumentException at run time.
                    STAInvoker.STACallWrapper<VariableArrayColumnTypeConstants> getter = (STAInvoker.STACallWrapper<VariableArrayColumnTypeConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<VariableArrayColumnTypeConstants>), this, "torneTec.Visualization.Automation.IViColumn.get_ColumnType");
                    return m_STAInvoker.Call<VariableArrayColumnTypeConstants>(getter);
                }

                // The flag object is disposed when the using block ends, including when the
                // COMException below is thrown.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The IColumnInternal.ColumnType of this class returns ValueCell for every
                        // subclass unless a derived type reimplements that interface.
                        return ((IColumnInternal)this).ColumnType;
                    }

                    // The object is invalid when it has no owner, the owner is invalid, or the
                    // column is no longer in Columns, for example after Delete or ChangeType.
                    throw new COMException("Object is invalid.");
                }
            }
        }

        object IViColumn.Header
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> getter = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.Visualization.Automation.IViColumn.get_Header");
                    return m_STAInvoker.Call<object>(getter);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Returns the ColHeaderCell boxed as object for the automation client.
                        return ((IColumnInternal)this).Header;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        int IViColumn.Width
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> getter = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViColumn.get_Width");
                    return m_STAInvoker.Call<int>(getter);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IColumnInternal)this).Width;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> setter = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViColumn.set_Width");
                    // Setters use the void wrapper type and pass the new value along to the
                    // re-entered call.
                    m_STAInvoker.Call<int>(setter, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // Automation writes go through IColumnInternal.Width, which clamps to 0..10000
                    // before the Width setter applies its own 0..100000 range; for example, 20000
                    // is stored as 10000.
                    if (IsValid)
                    {
                        ((IColumnInternal)this).Width = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        IViColumn IViColumn.ChangeType(VariableArrayColumnTypeConstants VariableArrayColumnType)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The returned object is the replacement column. This instance is removed from the
                // collection, so later automation calls on it throw COMException.
                STAInvoker.STACallWrapper<IViColumn, VariableArrayColumnTypeConstants> call = (STAInvoker.STACallWrapper<IViColumn, VariableArrayColumnTypeConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViColumn, VariableArrayColumnTypeConstants>), this, "torneTec.Visualization.Automation.IViColumn.ChangeType");
                return m_STAInvoker.Call<IViColumn, VariableArrayColumnTypeConstants>(call, VariableArrayColumnType);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return ((IColumnInternal)this).ChangeType(VariableArrayColumnType);
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// After a successful Delete the column fails IsValid, so any further automation call on it
        /// throws.
        /// </summary>
        void IViColumn.Delete()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViColumn.Delete");
                m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IColumnInternal)this).Delete();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        void IViColumn.MaximizeColumnWidth()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViColumn.MaximizeColumnWidth");
                m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IColumnInternal)this).MaximizeColumnWidth();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// The four move members reorder the column within Columns through IZOrderInternal, using
        /// the column's current index.
        /// </summary>
        void IViColumn.MoveDown()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViColumn.MoveDown");
                m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IZOrderInternal)this).MoveDown();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        void IViColumn.MoveToBottom()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViColumn.MoveToBottom");
                m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IZOrderInternal)this).MoveToBottom();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        void IViColumn.MoveToTop()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViColumn.MoveToTop");
                m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IZOrderInternal)this).MoveToTop();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        void IViColumn.MoveUp()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViColumn.MoveUp");
                m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IZOrderInternal)this).MoveUp();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        #endregion IViColumn implementation

        #region IVarArrayColSetting implementation

        VariableArrayColumnTypeConstants IColumnInternal.ColumnType
        {
            get
            {
                return VariableArrayColumnTypeConstants.ValueCell;
            }
        }

        object IColumnInternal.Header
        {
            get
            {
                return Header;
            }
        }

        int IColumnInternal.Width
        {
            get
            {
                return Width;
            }
            set
            {
                // Clamps to 0..10000; the Width setter then clamps again to its wider 0..100000
                // range.
                Width = Math.Max(0, Math.Min(value, 10000));
            }
        }

        #endregion IVarArrayColSetting implementation

        #region protected internal properties

        /// <summary>
        /// Gets a value indicating whether is valid or not.
        /// </summary>
        protected internal bool IsValid
        {
            get
            {
                // The null test must come first because of short-circuit evaluation. The last test
                // is what makes deleted or replaced columns invalid.
                return VariableArray is not null && VariableArray.IsValid && VariableArray.Columns.Contains(this);
            }
        }
        #endregion protected internal properties

        #region public methods

        /// <summary>
        /// Removes the column.
        /// </summary>
        public void Delete()
        {
            // Only removes the column from the collection; nothing in this method disposes it.
            VariableArray.Columns.Remove(this);
        }

        /// <summary>
        /// Paint the object on the Graphics instance provided by EventHandler.
        /// </summary>
        /// <param name="e">Provides access to the clipping region and the Graphics object.</param>
        public override void Draw(PaintEventArgs e)
        {
            // Width - 1 places bounds.Right on the column's last pixel. For Left 30 and Width 120
            // the rectangle spans x 30 with width 119, so the separator is drawn at x 149 before
            // scrolling.
            Rectangle bounds = new Rectangle(Left, VariableArray.ContentBoundsTop, Width - 1, VariableArray.ContentBoundsBottom - VariableArray.ContentBoundsTop - 1);
            // Converts the rectangle from unscrolled to visible coordinates before it is tested
            // against the clip rectangle.
            VariableArray.RemoveScrollOffset(ref bounds);

            if (e.ClipRectangle.IntersectsWith(bounds))
            {
                using (Pen pen = new Pen(Instrument.SeperatorColor))
                {
                    // Draws only the vertical separator at the column's right edge, from the
                    // content top to the content bottom.
                    e.Graphics.DrawLine(pen, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
                }
            }
        }

        /// <summary>
        /// Excludes the clip region.
        /// </summary>
        /// <param name="g"></param>
		public void ExcludeClipRegion(Graphics g)
        {
            // Builds a 1-pixel-wide strip at the same x as the separator drawn by Draw (Right - 1
            // after the horizontal scroll offset), running from the bottom of the column header
            // row down to the vertically adjusted content bottom. Excluding it stops later drawing
            // on g from covering the separator.
            Rectangle rect = new Rectangle(VariableArray.RemoveHorizontalScrollOffset(Right - 1), VariableArray.Header.ColumnHeader.Bottom, 1, VariableArray.RemoveVerticalScrollOffset(VariableArray.ContentBoundsBottom) - VariableArray.Header.ColumnHeader.Bottom);
            g.ExcludeClip(rect);
        }

        /// <summary>
        /// Gets the context memu to display.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public ContextMenuStrip GetContextMenu(Point point)
        {
            // The point is not used; every overload builds the same menu.
            return GetContextMenu();
        }

        /// <summary>
        /// Gets the context memu to display.
        /// </summary>
        /// <returns></returns>
        public ContextMenuStrip GetContextMenu()
        {
            int index = VariableArray.Columns.IndexOf(this);
            // If the column is not in the collection, IndexOf yields -1 and that index is passed
            // to the menu.
            return new ColumnContextMenu(VariableArray.Columns, index);
        }

        /// <summary>
        /// Gets the context memu to display and the location of the mouse.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public ContextMenuStrip GetContextMenuAndPosition(out Point point)
        {
            // The returned position is always an empty Point.
            point = new Point();
            return GetContextMenu();
        }

        /// <summary>
        /// GetObjectData. Required for inspector.
        /// </summary>
        /// <param name="info">By reference from inspector.</param>
        /// <param name="context">By reference from inspector.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("ColumnBaseVersion", 1);
            // These keys must match the ones read by the serialization constructor: "Left",
            // "Width" and "Header".
            info.AddValue("Left", left);
            info.AddValue("Width", width);
            info.AddValue("Header", columnHeader);
        }

        /// <summary>
        /// Notifies the object that all members from the inspector were initialized.
        /// </summary>
        /// <param name="sender">Object (inspector) where the link will be initialized.</param>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Adds the WidthChanged hook that the serialization constructor skipped.
            InitColumnBase();
        }

        /// <summary>
        /// Maximize the width to view the whole column content.
        /// </summary>
        public void MaximizeColumnWidth()
        {
            // Computes the space left of free width and adds it to this column. For example, with
            // Bounds 800 and a row header of 50, the space is 750; with content 600, a vertical
            // scroll bar of 17 (giving 18) and Width 100, the result is 750 - 600 + 100 - 18 + 1 =
            // 233.
            int columnWidth = VariableArray.Bounds.Width - VariableArray.Header.RowHeader.Width;
            int contentWith = VariableArray.ContentBoundsRight - VariableArray.ContentBoundsLeft;
            int verticalWidth = 0;

            // Space for the vertical scroll bar plus one pixel is reserved only when the height
            // needs that bar.
            if (VariableArray.HeightRequiresVerticalScrollBar())
            {
                verticalWidth = VariableArray.ScrollBarWidth + 1;
            }

            // The new width is never below 10, even when the content is already wider than the
            // free space.
            Width = Math.Max(10, columnWidth - contentWith + Width - verticalWidth + 1);
        }

        /// <summary>
        /// Notifies column collection that left position was changed.
        /// </summary>
        public void NotifyColumnCollectionLeftChanged()
        {
            VariableArray.Columns.OnColumnLeftChanged(this);
        }

        /// <summary>
        /// Maximizes the width to view the whole content of the column.
        /// </summary>
        public void OptimizeColumnWidth()
        {
            // With no rows the width stays unchanged; without this check, Max would throw on an
            // empty sequence.
            if (VariableArray.Rows.Count > 0)
            {
                // The column's position in Columns is used as the cell index in every row.
                int ownIndex = VariableArray.Columns.IndexOf(this);

                // find the widest element in the column
                int maxCellWidth = VariableArray.Rows.Max(r => r[ownIndex].PreferredWidth);

                // If the widest preferred width is 0 or less, the width is kept. Larger values
                // still pass through the setter's 100000 limit.
                if (VariableArray.Rows.Count > 0 && maxCellWidth > 0)
                {
                    Width = maxCellWidth;
                }
            }
        }

        /// <summary>
        /// Optimizes the width of the left column.
        /// </summary>
        public void OptimizeColumnWidthLeft()
        {
            // The first column's left neighbour is the row header. A column outside the collection
            // has none, so nothing happens then.
            IColumn leftColumn = VariableArray.Columns.GetColumnLeft(this);

            // Resizes the neighbouring column, not this one; this is what a double-click on the
            // header's left splitter triggers.
            leftColumn?.OptimizeColumnWidth();
        }

        IViColumn IColumnInternal.ChangeType(VariableArrayColumnTypeConstants variableArrayColumnType)
        {
            // The replacement is inserted at the old index, which pushes this column to oldIndex +
            // 1; Delete then removes it. For example, a column at index 2 is replaced by a new
            // column at index 2.
            int oldIndex = VariableArray.Columns.IndexOf(this);

            ColumnBase newColumn = null;

            switch (variableArrayColumnType)
            {
                case VariableArrayColumnTypeConstants.IndicatorCell:
                    newColumn = VariableArray.Columns.Insert(oldIndex, ColumnTypes.Indicator);
                    Delete();
                    break;
                case VariableArrayColumnTypeConstants.LabelCell:
                    newColumn = VariableArray.Columns.Insert(oldIndex, ColumnTypes.Label);
                    Delete();
                    break;
                case VariableArrayColumnTypeConstants.MinMaxCell:
                    newColumn = VariableArray.Columns.Insert(oldIndex, ColumnTypes.MinMax);
                    Delete();
                    break;
                case VariableArrayColumnTypeConstants.RangeCheckCell:
                    newColumn = VariableArray.Columns.Insert(oldIndex, ColumnTypes.RangeCheck);
                    Delete();
                    break;
                case VariableArrayColumnTypeConstants.ValueCell:
                    newColumn = VariableArray.Columns.Insert(oldIndex, ColumnTypes.Value);
                    Delete();
                    break;
            }

            // For a type value not listed in the switch, nothing is inserted or deleted and null
            // is returned.
            return newColumn;
        }

        void IColumnInternal.Delete()
        {
            Delete();
        }

        void IColumnInternal.MaximizeColumnWidth()
        {
            MaximizeColumnWidth();
        }

        void IZOrderInternal.MoveDown()
        {
            // If the column is not in Columns, IndexOf yields -1 and that index is passed on.
            VariableArray.Columns.MoveDown(VariableArray.Columns.IndexOf(this));
        }

        void IZOrderInternal.MoveToBottom()
        {
            // Count - 1 is the last position in the collection.
            VariableArray.Columns.MoveTo(VariableArray.Columns.IndexOf(this), VariableArray.Columns.Count - 1);
        }

        void IZOrderInternal.MoveToTop()
        {
            // Position 0 is the first column in the collection.
            VariableArray.Columns.MoveTo(VariableArray.Columns.IndexOf(this), 0);
        }

        void IZOrderInternal.MoveUp()
        {
            VariableArray.Columns.MoveUp(VariableArray.Columns.IndexOf(this));
        }

        #endregion public methods

        #region internal methods

        /// <summary>
        /// When overridden, returns a new instance of <see cref="ColHeaderCell"/> to use for
        /// the column header.
        /// </summary>
        /// <returns>
        /// The <see cref="ColHeaderCell"/>.
        /// </returns>
        protected virtual ColHeaderCell CreateHeaderCell()
        {
            // This runs from the base constructor before any derived constructor body, so an
            // override must not rely on derived fields.
            return new ColHeaderCell(VariableArray, this);
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Removes the hook added by InitColumnBase; VariableArray.Columns must still be
            // reachable here.
            WidthChanged -= VariableArray.Columns.ColumnWidthChanged;

            // dispose controls
            columnHeader.Dispose();

            // The header was disposed just before this call; its Dispose detaches it from this
            // column's PropertyChanged.
            base.Dispose(disposing);
        }

        #endregion internal methods

        #region private methods

        private void InitColumnBase()
        {
            // Each call adds one more subscription, so it runs once per instance: from the
            // constructor for new columns and from OnDeserialization for restored ones.
            WidthChanged += VariableArray.Columns.ColumnWidthChanged;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The callers in this class pass the property name explicitly, so the caller-name
            // default is not relied on here.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion private methods
    }
}
