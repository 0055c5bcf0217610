using torneTec.Visualization;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Renderer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.Serialization;
using torneTec.Common.Automation;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Generic class to manage column headers of a Variable Array Control.
    /// </summary>
    [Serializable]
    [ComVisible(true),
    ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IViColumnHeader))]
    public class ColHeaderCell : HeaderCell, IViColumnHeader, IColumnHeaderInternal
    {
        #region members

        /// <summary>
        /// The header does not store geometry of its own; position and width are always read from
        /// this column, so the header follows column moves and resizes.
        /// </summary>
        private readonly ColumnBase column;

        /// <summary>
        /// Remembers which area the press hit so OnMouseUp only toggles sorting when both press and
        /// release happened on the content, not on a splitter.
        /// </summary>
        private CellHitTypes cellHitTypeOnLButtonDown;

        private string text;

        /// <summary>
        /// Automation calls can arrive on a non-UI thread; this invoker re-issues them on the UI
        /// thread before any control state is touched.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion members

        /// <summary>
        /// Initializes a new instance of the <see cref="ColHeaderCell"/> class.
        /// </summary>
        public ColHeaderCell(MultiVarArray variableArray, ColumnBase column)
            : base(variableArray, CellHitTypes.SplitterBottom | CellHitTypes.SplitterLeft | CellHitTypes.SplitterRight | CellHitTypes.Content)
        {
            this.column = column;
            // Placeholder text for a new header; deserialization replaces it with the saved text.
            text = "ColHeader";

            // Width changes of the column are re-raised as ColumnWidth so property views bound to
            // the header refresh; the handler is detached in Dispose and attached again after
            // deserialization.
            column.PropertyChanged += OwningIColumn_PropertyChanged;
        }

        #region initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ColHeaderCell"/> class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ColHeaderCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The deserializing constructor does not subscribe to the column's events, because the
            // column may not be fully restored yet; OnDeserialization does it.
            column = info.GetValue<ColumnBase>("Owner");
            text = info.GetString("Text");
        }

        #endregion initialization

        #region properties

        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_COLHEADER_WIDTH")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_COLHEADER_WIDTH")]
        [SortOrder(int.MaxValue)]
        [HelpID(503316556)]
        public int ColumnWidth
        {
            get
            {
                // Reads and writes go straight to the column, so the column's clamp of 0 to 100000
                // applies here too.
                return OwningIColumn.Width;
            }
            set
            {
                OwningIColumn.Width = value;
            }
        }

        /// <summary>
        /// Gets the height of the column.
        /// </summary>
        [Browsable(false)]
        public override int Height
        {
            get
            {
                // All column headers share the height of the header row, so changing one header
                // row height resizes every header.
                return column.VariableArray.Header.ColumnHeader.Height;
            }
        }

        /// <summary>
        /// Gets the left position of the column.
        /// </summary>
        [Browsable(false)]
        public override int Left
        {
            get
            {
                return column.Left;
            }
        }

        /// <summary>
        /// Gets the column object from the column collection.
        /// </summary>
        [Browsable(false)]
        public override IColumn OwningIColumn
        {
            get
            {
                return column;
            }
        }

        /// <summary>
        /// Gets the row object from the Header collection.
        /// </summary>
        [Browsable(false)]
        public override IRow OwningIRow
        {
            get
            {
                return VariableArray.Header.ColumnHeader;
            }
        }

        /// <summary>
        /// Gets the preferred height for displaying the object.
        /// </summary>
        [Browsable(false)]
        public override int PreferredHeight
        {
            get
            {
                return VariableArray.FontProvider.ColHeaderFont.Height;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_COLHEADER_TEXT")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_COLHEADER_TEXT")]
        [HelpID(503332900)]
        [SortOrder(int.MaxValue - 10)]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                // Repaint first, then flag the control as modified so layout saving picks up the
                // new text; null is accepted on this path and drawn as empty text.
                Invalidate();
                VariableArray.SetModified();
            }
        }

        /// <summary>
        /// Gets the top position of the column.
        /// </summary>
        [Browsable(false)]
        public override int Top
        {
            get
            {
                return column.VariableArray.Header.ColumnHeader.Top;
            }
        }

        /// <summary>
        /// Gets the width of the column.
        /// </summary>
        [Browsable(false)]
        public override int Width
        {
            get
            {
                return column.Width;
            }
        }

        #endregion properties

        #region IViColumnHeader implementation

        string IViColumnHeader.Text
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The delegate is bound to this explicit interface getter by its full name, so
                    // renaming the interface or namespace breaks the marshaled call at run time.
                    STAInvoker.STACallWrapper<string> getter = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViColumnHeader.get_Text");
                    return m_STAInvoker.Call<string>(getter);
                }

                // AutomationFlag marks the call as coming from automation for the duration of the
                // block; the validity check runs inside it.
                using (new AutomationFlag(true))
                {
                    if (VariableArray.IsValid)
                    {
                        return ((IColumnHeaderInternal)this).Text;
                    }

                    // Called after the control was invalidated, the header reports failure to the
                    // COM client instead of acting on a dead control.
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same name-based binding as the getter; the setter returns right after the
                    // marshaled call so the body below runs once, on the UI thread.
                    STAInvoker.STACallWrapperVoid<string> setter = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViColumnHeader.set_Text");
                    m_STAInvoker.Call<string>(setter, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (VariableArray.IsValid)
                    {
                        ((IColumnHeaderInternal)this).Text = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        #endregion IViColumnHeader implementation

        #region IVarArrayColHeader implementation

        string IColumnHeaderInternal.Text
        {
            get
            {
                return Text;
            }
            set
            {
                // A null from automation is ignored and the old text kept, unlike the public Text
                // setter which stores it.
                if (value != null)
                {
                    Text = value;
                }
            }
        }

        #endregion IVarArrayColHeader implementation

        #region public methods

        /// <summary>
        /// Paint the object on the Graphics instance provided by EventHandler.
        /// </summary>
        /// <param name="e">Provides access to the clipping region and the Graphics object.</param>
        public override void Draw(PaintEventArgs e)
        {
            base.Draw(e);

            // draw text
            Rectangle bounds = Bounds;
            // Bounds are in world coordinates; the horizontal scroll offset is removed so the text
            // is drawn where the header appears on screen.
            RemoveScrollOffset(ref bounds);
            // Skips drawing when outside the clip area or when the column is collapsed to zero
            // width, where centered text would spill over neighbours.
            if (e.ClipRectangle.IntersectsWith(bounds) && bounds.Width > 0 && bounds.Height > 0)
            {
                StringFormat stringFormat = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap
                };

                if (VariableArray.Enabled)
                {
                    e.Graphics.DrawString(text, VariableArray.FontProvider.ColHeaderFont, VariableArray.BrushProvider.HeaderText, bounds, stringFormat);
                }
                else
                {
                    DisabledRenderer.DrawDisabledText(e.Graphics, text, VariableArray.FontProvider.ColHeaderFont, VariableArray.ColorProvider.DisabledLeftUpUnSelected, VariableArray.ColorProvider.DisabledRightDown, bounds, stringFormat);
                }
            }
        }

        /// <summary>
        /// Gets the context menu to use.
        /// </summary>
        /// <returns></returns>
        public override ContextMenuStrip GetContextMenu()
        {
            ContextMenuStrip hcm = base.GetContextMenu();

            // The column-specific menu is merged after the general header menu so both sets of
            // entries appear in one strip.
            ContextMenuStrip chccm = new ColHeaderCellContextMenu(OwningIColumn);
            return ContextMenuStripMerger.Merge(hcm, chccm, false);
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <returns></returns>
        public override string GetDisplayName()
        {
            return Resources.ColHeaderCell;
        }

        /// <summary>
        /// GetObjectData. Required for inspector.
        /// </summary>
        /// <param name="info">By reference from inspector.</param>
        /// <param name="context">By reference from inspector.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Version marker for this class's saved fields; the loading constructor does not read
            // it.
            info.AddValue("ColHeaderCellVersion", 1);
            info.AddValue("Owner", column);
            info.AddValue("Text", text);
        }

        /// <summary>
        /// Notifies the object that all members from the inspector were initialized.
        /// </summary>
        /// <param name="sender">Object (inspector) where the link will be initialized.</param>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Re-establishes the subscription skipped by the deserializing constructor, once the
            // owning column is restored.
            OwningIColumn.PropertyChanged += OwningIColumn_PropertyChanged;
        }

        /// <summary>
        /// Called when left mouse button was pressed.
        /// </summary>
        /// <param name="e">A MouseEventArg that contains the event data.</param>
        public override void OnLButtonDown(MouseEventArgs e)
        {
            // check, if mouse was pressed within the bounds of the column header
            if (!Bounds.Contains(e.Location))
            {
                return;
            }

            // check, if mouse was pressed with splitter controls
            cellHitTypeOnLButtonDown = QueryHitPoint(new Point(e.X, e.Y));
            // The hit type is recorded before the base handling so a later mouse up can tell a
            // splitter drag from a click on the content.
            PerformAreaChecksOnLButtonDown(e);
        }

        /// <summary>
        /// Called when mouse double click occurred.
        /// </summary>
        /// <param name="e">A MouseEventArg that contains the event data.</param>
        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            CellHitTypes cht = QueryHitPoint(new Point(e.X, e.Y));

            switch (cht)
            {
                case CellHitTypes.SplitterLeft:
                    {
                        // Double click on the left splitter fits the column to the left of this
                        // one, since that splitter is its right edge.
                        OwningIColumn.OptimizeColumnWidthLeft();
                        break;
                    }
                case CellHitTypes.SplitterRight:
                    {
                        OwningIColumn.OptimizeColumnWidth();
                        break;
                    }
                default:
                    {
                        // With quick sorting on, a content click sorts on mouse up, so the base
                        // double-click action is suppressed to avoid doing both.
                        if (!VariableArray.QuickSortingEnabled)
                        {
                            base.OnMouseDoubleClick(e);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Called when left mouse button was released.
        /// </summary>
        /// <param name="e">A MouseEventArg that contains the event data.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            // release capture
            VariableArray.ReleaseInternalCapture();
            // Capture, cursor and cell state are reset on every release, even outside the header,
            // so a splitter drag never stays active.
            VariableArray.Cursor = Cursors.Default;
            CellState = CellStates.None;

            if (Bounds.Contains(e.Location) && e.Button == MouseButtons.Left && VariableArray.QuickSortingEnabled == true)
            {
                if (cellHitTypeOnLButtonDown == CellHitTypes.Content)
                {
                    // A column no longer in a collection gives -1, which is passed on to
                    // ToggleCurColSort as is.
                    int colIndex = VariableArray.Columns?.IndexOf(column) ?? -1;

                    VariableArray.ToggleCurColSort(colIndex);
                }

                // Cleared only when the release lands on the header with sorting on; otherwise the
                // old hit type stays until the next press overwrites it.
                cellHitTypeOnLButtonDown = CellHitTypes.None;
            }
        }

        /// <summary>
        /// Called when right mouse button was pressed.
        /// </summary>
        /// <param name="e">A MouseEventArg that contains the event data.</param>
        public override void OnRButtonDown(MouseEventArgs e)
        {
            // check, if the cell was hit
            if (!Bounds.Contains(e.Location))
            {
                return;
            }

            // Deselecting all rows ends an active edit box before the context menu opens.
            IsFocused = true;

            //call deselect all to abort editing in a editbox
            VariableArray.Rows.DeselectAllRows();
        }

        /// <summary>
        /// This method transform mouse coordinates of client mode to world mode.
        /// </summary>
        /// <param name="p">The point (in client coordinates) to transform to world coordinates.</param>
        /// <returns></returns>
        public override Point TransformMouseCoordinates(Point p)
        {
            // Converts client X to world X by adding the scroll value, the inverse of
            // RemoveScrollOffset; Y is left alone because the header row does not scroll
            // vertically.
            return new Point(p.X + VariableArray.HorizontalScrollValue, p.Y);
        }

        #endregion public methods

        #region internal methods

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">True, if this method was called through Dispose, false if it's called from destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // Detaches from the column first so a column outliving this header does not keep it
            // alive or call into it after disposal.
            OwningIColumn.PropertyChanged -= OwningIColumn_PropertyChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the rectangle to draw the column.
        /// </summary>
        /// <returns></returns>
        protected override Rectangle GetPosition()
        {
            return new Rectangle(
                Left,
                Top,
                Width,
                Height
                );
        }

        /// <summary>
        /// Removes the horizontal scroll offset from the rectangle.
        /// </summary>
        /// <param name="bounds"></param>
        protected override void RemoveScrollOffset(ref Rectangle bounds)
        {
            bounds.Offset(-column.VariableArray.HorizontalScrollValue, 0);
        }

        /// <summary>
        /// Removes the horizontal scroll offset from the point.
        /// </summary>
        /// <param name="pos">Mouse position.</param>
        protected override void RemoveScrollOffset(ref Point pos)
        {
            pos.Offset(-column.VariableArray.HorizontalScrollValue, 0);
        }

        #endregion internal methods

        #region private methods

        /// <summary>
        /// Called when the property of the column was changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OwningIColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                OnPropertyChanged("ColumnWidth");
            }
        }
        #endregion private methods
    }
}
