/*
 * Binds a cell to one Row and one ColumnBase. Vertical geometry comes from the row and horizontal
 * geometry from the column, and scroll offsets convert between content and view coordinates.
 * Drawing takes either the disabled path, which adds a cross, or the enabled path; both paint the
 * base element and then the selection fill and focus border. Context menus are stacked from row,
 * cell-specific, options, row/column and row-bottom parts, and the row and column references are
 * serialized with the base data.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Common;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.Renderer;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

[Serializable]
public abstract class GridCell : CellBase
{
    [Browsable(false)]
    public override int Bottom => Row.Bottom;

    [Browsable(false)]
    public override int Height => Row.Height;

    [Browsable(false)]
    public override int Left => Column.Left;

    [Browsable(false)]
    public override IColumn OwningIColumn => Column;

    [Browsable(false)]
    public override IRow OwningIRow => Row;

    [Browsable(false)]
    public override int Right => Column.Right;

    [Browsable(false)]
    public override int Top => Row.Top;

    [Browsable(false)]
    public override int Width => Column.Width;

    internal ColumnBase Column { get; }

    internal Row Row { get; }

    /// <summary>
    /// True only when the array is valid, the row is valid and the row contains this cell; a null
    /// row yields false through the property pattern.
    /// </summary>
    protected internal bool IsValid
    {
        get
        {
            if (VariableArray.IsValid)
            {
                if (Row is { IsValid: true })
                {
                    return Row.Contains(this);
                }
            }

            return false;
        }
    }

    protected internal virtual VisualizationState VisualizationState => OwningIRow.VisualizationState;

    protected internal abstract ContextMenuStrip GetCellSpecificContextMenuTopLevel();

    public override void Configure()
    {
        VariableArray.ConfigureObject(this, GetDisplayName());
    }

    public override void Draw(PaintEventArgs e)
    {
        var state = VisualizationState;
        // Rows whose variable is unavailable, and a disabled array, are both drawn with a cross
        // over the cell.
        if ((state == VisualizationState.UnAvailable) || (VariableArray.Enabled == false))
        {
            DrawDisabled(e);
        }
        else
        {
            DrawEnabled(e);
        }
    }

    public virtual void DrawDisabled(PaintEventArgs e)
    {
        DrawGridCell(e);

        // Width - 1 and Height - 1 keep the cross inside the cell's own last pixel column and row.
        var cross = new Rectangle(VariableArray.RemoveHorizontalScrollOffset(Left), VariableArray.RemoveVerticalScrollOffset(Top), Width - 1, Height - 1);
        DisabledRenderer.DrawDisabledCross(e.Graphics, cross, VariableArray.ColorProvider.DisabledLeftUpUnSelected, VariableArray.ColorProvider.DisabledRightDown);
    }

    public virtual void DrawEnabled(PaintEventArgs e)
    {
        DrawGridCell(e);
    }

    /// <summary>
    /// Menu order is: row top items, cell-specific items or a separator, the "Cell" options
    /// submenu, row and column items, then row bottom items.
    /// </summary>
    public override ContextMenuStrip GetContextMenu()
    {
        ContextMenuStrip menu = GetContextMenuTop();
        ContextMenuStrip optionsMenu = new GridCellContextMenu();
        ContextMenuStrip cellSubLevelMenu = GetCellSpecificContextMenuSubLevel();
        // A null sub-level menu leaves the options menu as it is; an empty one disables its first
        // item, which is the entry the cell's items would otherwise be merged into.
        if(cellSubLevelMenu is not null)
        {
            if (cellSubLevelMenu.Items.Count > 0)
            {
                ContextMenuStripMerger.MergeDropDownItems(optionsMenu.Items[0] as ToolStripMenuItem, GetCellSpecificContextMenuSubLevel(), false);
            }
            else
            {
                optionsMenu.Items[0].Enabled = false;
            }
        }


        ContextMenuStrip cellTopLevelMenu = GetCellSpecificContextMenuTopLevel();
        if( cellTopLevelMenu is not null)
        {
            menu = ContextMenuStripMerger.Merge(menu, cellTopLevelMenu, true);
        }
        else
        {
            // Without cell-specific top-level items, a separator still divides the row's top items
            // from the options menu.
            menu.Items.Add(new ToolStripSeparator());
        }
        menu = ContextMenuStripMerger.Merge(menu, optionsMenu, false);
        menu = ContextMenuStripMerger.Merge(menu, base.GetContextMenu(), false);
        menu = ContextMenuStripMerger.Merge(menu, GetContextMenuBottom(), true);
        return menu;
    }

    public virtual ContextMenuStrip GetContextMenuBottom()
    {
        return Row.GetContextMenuBottom();
    }

    public virtual ContextMenuStrip GetContextMenuTop()
    {
        return Row.GetContextMenuTop();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        info.AddValue("GridCellVersion", 1);
        info.AddValue("OwningRow", Row);
        info.AddValue("OwningColumn", Column);
    }

    public override Point TransformMouseCoordinates(Point p)
    {
        // Converts view coordinates to content coordinates, the inverse of RemoveScrollOffset;
        // with scroll values (50, 30), the point (10, 5) becomes (60, 35), which is what Bounds
        // and QueryHitPoint expect.
        return new Point(p.X + VariableArray.HorizontalScrollValue, p.Y + VariableArray.VerticalScrollValue);
    }

    /// <summary>
    /// Only the left and right splitters and content are allowed, so QueryHitPoint never reports
    /// row top or bottom splitters for grid cells; the column-header splitter can still occur
    /// because that check ignores the mask.
    /// </summary>
    protected GridCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol) : base(owner, CellHitTypes.SplitterLeft | CellHitTypes.SplitterRight | CellHitTypes.Content)
    {
        Row = owningRow;
        Column = owningCol;
    }

    protected GridCell(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // Reads the keys written by GetObjectData.
        Column = info.GetValue<ColumnBase>("OwningColumn");
        Row = info.GetValue<Row>("OwningRow");
    }

    protected internal virtual ContextMenuStrip GetCellSpecificContextMenuSubLevel()
    {
        // This default is empty, so GetContextMenu disables the options entry unless a subclass
        // supplies items.
        return new System.Windows.Forms.ContextMenuStrip();
    }

    protected void DrawGridCell(PaintEventArgs e)
    {
        base.Draw(e);

        // The highlight is drawn only when the array is the main selected item, the row is
        // selected, the cell has an area and the array is enabled.
        if (VariableArray.IsSelectedAsMainItem && Row.IsSelected && Bounds.Width > 0 && Bounds.Height > 0 && VariableArray.Enabled)
        {
            var bounds = new Rectangle(VariableArray.RemoveHorizontalScrollOffset(Left), VariableArray.RemoveVerticalScrollOffset(Top), Width - 1, Height - 1);

            if (e.ClipRectangle.IntersectsWith(bounds) && Bounds.Width > 0 && Bounds.Height > 0)
            {
                var shadow = new Rectangle(bounds.Location, bounds.Size);
                shadow.Inflate(1, 1);
                shadow.Offset(-1, -1);
                
                // Pre-selected rows get their own fill color instead of the selection color.
                if (Row.IsPreSelected)
                {
                    using Brush brush = new SolidBrush(VariableArray.ColorProvider.PreSelectionSelected);
                    e.Graphics.FillRectangle(brush, bounds);
                }
                else
                {
                    using Brush brush = new SolidBrush(VariableArray.ColorProvider.SelectionGradientBegin);
                    e.Graphics.FillRectangle(brush, bounds);
                }

                if (IsFocused)
                {
                    // One pixel smaller again because DrawRectangle covers width + 1 pixels, which
                    // keeps the border inside the filled area.
                    var rect = new Rectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                    e.Graphics.DrawRectangle(VariableArray.PenProvider.FocusBorder, rect);
                }
            }
        }
    }

    protected override Rectangle GetPosition()
    {
        // Returned in content coordinates; callers remove the scroll offset themselves.
        return new Rectangle(Left, Top, Width, Height);
    }

    protected override void RemoveScrollOffset(ref Rectangle bounds)
    {
        bounds.Offset(-VariableArray.HorizontalScrollValue, -VariableArray.VerticalScrollValue);
    }

    protected override void RemoveScrollOffset(ref Point pos)
    {
        pos.Offset(-VariableArray.HorizontalScrollValue, -VariableArray.VerticalScrollValue);
    }
}
