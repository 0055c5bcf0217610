/*
 * Provides the shared behavior of a cell in the multi-variable array. Subclasses supply the
 * geometry; this class turns mouse input into row selection, focus changes and splitter drags that
 * resize columns, rows and headers. A left press hit-tests the point with QueryHitPoint, and a
 * splitter hit puts the cell into a moving CellState and takes internal capture on the array.
 * Later OnMouseMove calls apply the new size, and OnMouseUp releases capture and returns the state
 * to None. Focus changes go through IsFocused, which records the focused element on the array and
 * notifies the instrument, and context menus are built from the owning row and column.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Common;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Layouter;
using Message = System.Windows.Forms.Message;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Serialized through GetObjectData and the protected serialization constructor; at this level only
/// AllowedHitAreas is written, so focus, drag state and the last hit type start at their defaults
/// after deserialization.
/// </summary>
[Serializable]
public abstract class CellBase :
    MvaElement,
    IInstrumentMouseInputReceiver, IMouseInputReceiver, IClipRegionProvider, IKeyboardInputReceiver, IMenuProvider, ISupportsDragObjects, INotifyPropertyChanged
{
    private bool isFocused;
    /// <summary>
    /// Hit type from the previous idle mouse move, used by OnMouseMove to avoid setting the split
    /// cursor again on consecutive moves over a splitter strip.
    /// </summary>
    private CellHitTypes lastCellHitType;

    internal virtual void DropDownComboBox()
    {
    }

    [Browsable(false)]
    public Rectangle Bounds => new(Left, Top, Width, Height);

    public abstract int Bottom { get; }

    [Browsable(false)]
    public bool IsFocused
    {
        get => isFocused;
        set
        {
            // Assigning the current value does nothing, so no repaint or change notification
            // fires.
            if (isFocused == value) return;

            // Repaints the cell area so the focus border is drawn or removed.
            Invalidate();

            // Only the false-to-true transition registers this cell as the array's FocusedElement;
            // losing focus leaves FocusedElement unchanged, and the next cell that gains focus
            // replaces it.
            if (isFocused == false && value)
            {
                VariableArray.FocusedElement = this;
            }

            isFocused = value;
            // The instrument is notified only after the field holds the new value.
            VariableArray.Instrument.OnObjectChanged();
        }
    }

    public abstract int Height { get; }

    public abstract int Left { get; }

    [Browsable(false)]
    public abstract IColumn OwningIColumn { get; }

    [Browsable(false)]
    public abstract IRow OwningIRow { get; }

    [Browsable(false)]
    public abstract int PreferredHeight { get; }

    [Browsable(false)]
    public abstract int PreferredWidth { get; }

    public abstract int Right { get; }

    public abstract int Top { get; }

    public abstract int Width { get; }

    /// <summary>
    /// Bit mask of the splitter strips this cell may report; QueryHitPoint skips any strip whose
    /// flag is clear and leaves such a point as Content.
    /// </summary>
    protected internal CellHitTypes AllowedHitAreas { get; set; }

    /// <summary>
    /// Drag mode: None when idle, set to a moving state by PerformAreaChecksOnLButtonDown, and set
    /// back to None by OnMouseUp and OnMouseLeave.
    /// </summary>
    protected virtual CellStates CellState { get; set; }

    protected void ExcludeCellBaseClipRegion(Graphics g)
    {
        // Only cells of selected rows with a non-empty area are excluded, and the rectangle is
        // first moved into view coordinates to match where the cell is drawn.
        if (OwningIRow.IsSelected)
        {
            Rectangle rect = Bounds;
            if((rect.Width > 0 ) && (rect.Height > 0))
            {
                g.ExcludeClip(VariableArray.RemoveScrollOffset(Bounds));
            }
        }
    }

    public virtual void ExcludeClipRegion(Graphics g)
    {
        ExcludeCellBaseClipRegion(g);
    }

    /// <summary>
    /// The point is ignored here, and the call goes to the overload without a point.
    /// </summary>
    public virtual void FillDataObject(ref IClipboardDataContainer cdo, Point point)
    {
        FillDataObject(ref cdo);
    }

    public virtual void FillDataObject(ref IClipboardDataContainer cdo)
    {
    }

    public virtual ContextMenuStrip GetContextMenu(Point point)
    {
        return GetContextMenu();
    }

    /// <summary>
    /// Merges the owning row's menu with the owning column's; an owner that does not implement
    /// IMenuProvider contributes null.
    /// </summary>
    public virtual ContextMenuStrip GetContextMenu()
    {
        var rowContextProvider = OwningIRow as IMenuProvider;
        var colContextProvider = OwningIColumn as IMenuProvider;
        ContextMenuStrip rowContextMenu = null;
        ContextMenuStrip colContextMenu = null;

        if (rowContextProvider != null)
        {
            rowContextMenu = rowContextProvider.GetContextMenu();
        }

        if (colContextProvider != null)
        {
            colContextMenu = colContextProvider.GetContextMenu();
        }

        return ContextMenuStripMerger.Merge(rowContextMenu, colContextMenu, false);
    }

    public ContextMenuStrip GetContextMenuAndPosition(out Point point)
    {
        // The anchor is the cell's top-left corner in view coordinates; for a GridCell at (120,
        // 300) with scroll offsets (20, 100) this gives (100, 200).
        Rectangle itemBounds = GetPosition();
        RemoveScrollOffset(ref itemBounds);
        // Assign to the *out* parameter.
        point = new Point(itemBounds.Left, itemBounds.Top);

        return GetContextMenu();
    }

    /// <summary>
    /// Expects p in the same coordinates as Bounds. Strips are tested in the order left, right,
    /// top, bottom, and the first match wins, so in a cell narrower than 12 pixels the left strip
    /// shadows the right one. Left and right strips are 6 pixels wide, top and bottom strips 3
    /// pixels high. With Left = 100, Right = 200 and both flags allowed, X = 103 gives
    /// SplitterLeft, X = 197 gives SplitterRight and X = 150 stays Content.
    /// </summary>
    protected CellHitTypes QueryHitPoint(Point p)
    {
        CellHitTypes hit = CellHitTypes.None;
        if (Bounds.Contains(p.X, p.Y))
        {
            hit = CellHitTypes.Content;
            if ((AllowedHitAreas & CellHitTypes.SplitterLeft) != 0 && p.X - Left < 6 && p.X - Left >= 0)
            {
                hit = CellHitTypes.SplitterLeft;
            }
            else if ((AllowedHitAreas & CellHitTypes.SplitterRight) != 0 && Right - p.X < 6 && Right - p.X >= 0)
            {
                hit = CellHitTypes.SplitterRight;
            }
            else if ((AllowedHitAreas & CellHitTypes.SplitterTop) != 0 && p.Y - Top < 3 && p.Y - Top >= 0)
            {
                hit = CellHitTypes.SplitterTop;
            }
            else if ((AllowedHitAreas & CellHitTypes.SplitterBottom) != 0 && Bottom - p.Y < 3 && Bottom - p.Y >= 0)
            {
                hit = CellHitTypes.SplitterBottom;
            }

            // A Content hit within 3 pixels below the column header's bottom becomes
            // SplitterTopHeader, and AllowedHitAreas is not consulted for this. Y is taken back to
            // view terms first: with scroll 40 and header bottom 20, Y = 61 gives 61 - 40 - 20 =
            // 1, which is a header splitter hit.
            if (hit == CellHitTypes.Content && p.Y - VariableArray.VerticalScrollValue - VariableArray.Header.ColumnHeader.Bottom < 3 && p.Y - VariableArray.VerticalScrollValue - VariableArray.Header.ColumnHeader.Bottom >= 0)
            {
                hit = CellHitTypes.SplitterTopHeader;
            }
        }
        return hit;
    }

    protected abstract Rectangle GetPosition();

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        base.GetObjectData(info, context);

        // The keys written here must match those read by the serialization constructor.
        info.AddValue("CellBaseVersion", 1);
        info.AddValue("AllowedHitAreas", AllowedHitAreas);
    }

    public virtual void HandleCommand(Message m)
    {
    }

    public void KillFocus()
    {
        // Goes through the property so the repaint and the instrument notification still happen.
        IsFocused = false;
    }

    /// <summary>
    /// Modifiers are compared as an exact value, so only plain clicks and Shift-clicks act here,
    /// while Control-clicks are handled in OnMouseUp. A plain click selects the row, focuses the
    /// cell and may start a splitter drag. Shift extends the multi-selection to this row's index,
    /// which works only when the owning row is a Row.
    /// </summary>
    public virtual void OnLButtonDown(MouseEventArgs e)
    {
        if (Bounds.Contains(e.Location))
        {
            Keys modifier = Control.ModifierKeys;
            switch (modifier)
            {
                case Keys.None:
                    if (OwningIRow.IsSelected == false)
                    {
                        OwningIRow.Select();
                    }

                    IsFocused = true;
                    PerformAreaChecksOnLButtonDown(e);
                    break;

                case Keys.Shift:

                    var row = OwningIRow as Row;
                    if (row != null)
                    {
                        VariableArray.MultiSelectRows(VariableArray.Rows.IndexOf(row));
                        IsFocused = true;
                    }
                    break;
            }
        }
    }

    public virtual void OnLostFocus()
    {
    }

    public virtual void OnMouseDoubleClick(MouseEventArgs e)
    {
    }

    public virtual void OnMouseEnter(EventArgs e)
    {
    }

    public virtual void OnMouseLeave(EventArgs e)
    {
        // Leaving the cell drops any drag mode, so later moves fall back to hit-testing for the
        // cursor.
        CellState = CellStates.None;
    }

    /// <summary>
    /// While a drag mode is active, each move applies the pointer position directly to the column,
    /// row or header being resized; when idle, the point is hit-tested only to choose the cursor.
    /// </summary>
    public virtual void OnMouseMove(MouseEventArgs e)
    {
        switch (CellState)
        {
            case CellStates.MovingSplitterRight:
            {
                VariableArray.Cursor = Cursors.VSplit;
                // The width is measured from the column's left edge and clamped at zero; Left =
                // 100 and X = 80 give -20, which is stored as 0.
                var w = e.X - Left;
                w = Math.Max(0, w);
                OwningIColumn.Width = w;
                break;
            }

            case CellStates.MovingSplitterLeft:
            {
                VariableArray.Cursor = Cursors.VSplit;
                OwningIColumn.Left = e.X;
                OwningIColumn.NotifyColumnCollectionLeftChanged();
                break;
            }

            case CellStates.MovingSplitterLeftHeader:
            {
                VariableArray.Cursor = Cursors.VSplit;
                VariableArray.Header.RowHeader.Right = e.X;
                break;
            }

            case CellStates.MovingSplitterBottom:
            {
                VariableArray.Cursor = Cursors.HSplit;
                // The height is measured from the row's top and clamped the same way as the column
                // width.
                var h = e.Y - Top;
                h = Math.Max(0, h);
                OwningIRow.Height = h;
                break;
            }

            case CellStates.MovingSplitterTop:
            {
                VariableArray.Cursor = Cursors.HSplit;
                OwningIRow.Top = e.Y;
                OwningIRow.NotifyRowCollectionTopChanged();
                break;
            }

            case CellStates.MovingSplitterTopHeader:
            {
                VariableArray.Cursor = Cursors.HSplit;
                // The header bottom is stored without the vertical scroll, so the scroll value is
                // subtracted, mirroring the test in QueryHitPoint.
                VariableArray.Header.ColumnHeader.Bottom = e.Y - VariableArray.VerticalScrollValue;
                break;
            }
            default:
            {
                var cellHit = QueryHitPoint(new Point(e.X, e.Y));
                switch (cellHit)
                {
                    case CellHitTypes.SplitterBottom:
                    {
                        if (lastCellHitType != CellHitTypes.SplitterBottom)
                            VariableArray.Cursor = Cursors.HSplit;
                        break;
                    }
                    case CellHitTypes.SplitterTop:
                    case CellHitTypes.SplitterTopHeader:
                    {
                        if (lastCellHitType != CellHitTypes.SplitterTopHeader)
                            VariableArray.Cursor = Cursors.HSplit;
                        break;
                    }
                    case CellHitTypes.SplitterLeft:
                    case CellHitTypes.SplitterLeftHeader:
                        VariableArray.Cursor = Cursors.VSplit;
                        break;
                    case CellHitTypes.SplitterRight:
                        VariableArray.Cursor = Cursors.VSplit;
                        break;
                    case CellHitTypes.Content:
                        VariableArray.Cursor = Cursors.Default;
                        break;
                    default:
                        VariableArray.Cursor = Cursors.Default;
                        break;
                }

                // Remembered so the next idle move can compare against it.
                lastCellHitType = cellHit;
                break;
            }
        }
    }

    public virtual void OnMouseUp(MouseEventArgs e)
    {
        // Capture is released first, for every button, so a drag ends even when the button comes
        // up outside the cell.
        VariableArray.ReleaseInternalCapture();
        if (e.Button == MouseButtons.Left)
        {
            if (Bounds.Contains(e.Location))
            {
                Keys modifier = Control.ModifierKeys;
                switch (modifier)
                {
                    // Control-click toggles: a selected row is deselected, and otherwise this row
                    // becomes the multi-selection start index (MulSelStartID) and is added with
                    // SelectMulti.
                    case Keys.Control:
                    {
                        if (OwningIRow.IsSelected)
                        {
                            OwningIRow.Deselect();
                        }
                        else
                        {
                            var row = OwningIRow as Row;
                            if (row != null)
                            {
                                VariableArray.MulSelStartID = VariableArray.Rows.IndexOf(row);
                                OwningIRow.SelectMulti();
                                IsFocused = true;
                            }
                        }

                        break;
                    }
                    case Keys.None:
                    {
                        // A plain release selects only when no drag took place; CellState still
                        // holds the drag mode here because it is reset only after the switch.
                        if (CellState == CellStates.None)
                        {
                            OwningIRow.Select();
                            IsFocused = true;
                        }

                        break;
                    }
                }
            }
        }

        CellState = CellStates.None;
    }

    /// <summary>
    /// Shift extends the multi-selection without changing focus; Control selects and focuses only a
    /// row that is not yet selected; every other modifier state selects the row if needed and
    /// always focuses the cell.
    /// </summary>
    public virtual void OnRButtonDown(MouseEventArgs e)
    {
        if (Bounds.Contains(e.Location))
        {
            Keys modifier = Control.ModifierKeys;
            switch (modifier)
            {
                case Keys.Shift:
                {
                    var row = OwningIRow as Row;
                    if (row != null)
                        VariableArray.MultiSelectRows(VariableArray.Rows.IndexOf(row));
                    break;
                }
                case Keys.Control:
                    if (OwningIRow.IsSelected == false)
                    {
                        OwningIRow.Select();
                        IsFocused = true;
                    }

                    break;
                default:
                    if (OwningIRow.IsSelected == false)
                    {
                        OwningIRow.Select();
                    }

                    IsFocused = true;
                    break;
            }
        }
    }

    public virtual InstrRegionType QueryHitPointEx(Point point)
    {
        InstrRegionType type = InstrRegionType.None;
        // During a drag the cell reports Splitter for any point, so the region type does not
        // change while the pointer crosses content.
        if (CellState == CellStates.None)
        {
            CellHitTypes htt = QueryHitPoint(point);
            switch (htt)
            {
                case CellHitTypes.Content:
                    type = InstrRegionType.Content;
                    break;
                case CellHitTypes.SplitterTop:
                case CellHitTypes.SplitterBottom:
                case CellHitTypes.SplitterLeft:
                case CellHitTypes.SplitterRight:
                case CellHitTypes.SplitterTopHeader:
                case CellHitTypes.SplitterLeftHeader:
                    type = InstrRegionType.Splitter;
                    break;
            }
        }
        else
        {
            type = InstrRegionType.Splitter;
        }
        return type;
    }

    public virtual Point TransformMouseCoordinates(Point p)
    {
        return p;
    }

    internal virtual void Invalidate()
    {
        Invalidate(Bounds);
    }

    internal virtual void Invalidate(Rectangle invalid)
    {
        // Converts to view coordinates and clips to the array's content area; a cell scrolled
        // fully out of that area intersects to an empty rectangle, and nothing is invalidated.
        RemoveScrollOffset(ref invalid);
        invalid.Intersect(new Rectangle(VariableArray.ContentBoundsLeft, VariableArray.ContentBoundsTop, VariableArray.InnerWidth, VariableArray.InnerHeight));

        if(invalid.Width > 0 && invalid.Height > 0)
        {
            VariableArray.Invalidate(invalid);
        }
    }

    internal virtual void PressButton()
    {
    }

    protected abstract void RemoveScrollOffset(ref Rectangle bounds);

    protected abstract void RemoveScrollOffset(ref Point pos);

    internal virtual void ResetIndicator()
    {
    }

    internal virtual void StartEditing()
    {
    }

    internal virtual void StartEditing(int key, Keys modifier)
    {
    }

    internal virtual void ToggleBits()
    {
    }

    protected internal virtual void OnKeyDown(KeyEventArgs e)
    {
    }

    protected internal virtual void OnKeyPress(KeyPressEventArgs e)
    {
    }

    protected internal virtual void OnKeyUp(KeyEventArgs e)
    {
    }

    protected internal virtual bool WantsKey(int key, Keys modifier)
    {
        // By default a cell claims no keys.
        return false;
    }

    protected CellBase(MultiVarArray owner, CellHitTypes allowedHitAreas)
        : base(owner)
    {
        // Fixes which splitter strips this cell can report for its whole lifetime.
        AllowedHitAreas = allowedHitAreas;
    }

    protected CellBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
        // Reads back the value that GetObjectData wrote under the same key.
        AllowedHitAreas = info.GetValue<CellHitTypes>("AllowedHitAreas");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Called from a plain left press after the row has been selected. Each splitter hit starts the
    /// matching drag mode and takes internal capture on the array, which OnMouseUp releases; a
    /// Content hit leaves the state unchanged.
    /// </summary>
    protected void PerformAreaChecksOnLButtonDown(MouseEventArgs e)
    {
        CellHitTypes splitter = QueryHitPoint(new Point(e.X, e.Y));

        switch (splitter)
        {
            case CellHitTypes.SplitterTopHeader:
                CellState = CellStates.MovingSplitterTopHeader;
                VariableArray.SetInternalCapture(this);
                break;
            case CellHitTypes.SplitterTop:
                CellState = CellStates.MovingSplitterTop;
                VariableArray.SetInternalCapture(this);
                break;
            case CellHitTypes.SplitterBottom:
                CellState = CellStates.MovingSplitterBottom;
                VariableArray.SetInternalCapture(this);
                break;
            case CellHitTypes.SplitterLeft:
                CellState = CellStates.MovingSplitterLeft;
                VariableArray.SetInternalCapture(this);
                break;
            case CellHitTypes.SplitterLeftHeader:
                CellState = CellStates.MovingSplitterLeftHeader;
                VariableArray.SetInternalCapture(this);
                break;
            case CellHitTypes.SplitterRight:
                CellState = CellStates.MovingSplitterRight;
                VariableArray.SetInternalCapture(this);
                break;
            case CellHitTypes.Content:
                break;
        }
    }
}
