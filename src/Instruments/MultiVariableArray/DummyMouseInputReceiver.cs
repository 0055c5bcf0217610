/*
 * Lets the user resize a MultiVarArray by dragging two thin splitter zones: the right edge of the
 * last column and the bottom of the column header. A left-button press inside a zone records which
 * drag started and captures the mouse through the owner. Later moves write the pointer position
 * straight into the column or header geometry. Mouse up or leaving the control ends the drag.
 * QueryHitPointEx reports both zones as SplitterY so the owner can route input here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using torneTec.Visualization.Common;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

internal class DummyMouseInputReceiver : IInstrumentMouseInputReceiver, IMouseInputReceiver
{
    /// <summary>
    /// Which drag, if any, is in progress between a left-button press and the release.
    /// </summary>
    private enum DummyReceiverHitTypes
    {
        None,
        MovingRightMostColumn,
        MovingColHeader
    }

    private readonly MultiVarArray owner;

    /// <summary>
    /// Set only by OnLButtonDown. OnMouseMove reads it. OnMouseUp and OnMouseLeave reset it to
    /// None.
    /// </summary>
    private DummyReceiverHitTypes hitState;

    public DummyMouseInputReceiver(MultiVarArray owner)
    {
        this.owner = owner;
    }

    public void OnLButtonDown(MouseEventArgs e)
    {
        // The column splitter is tested first, so it wins where both zones overlap.
        if (RightMostColumnsSplitterHit(e.Location))
        {
            hitState = DummyReceiverHitTypes.MovingRightMostColumn;
            owner.SetInternalCapture(this);
            return;
        }

        if (ColumnHeaderBottomHit(e.Location))
        {
            hitState = DummyReceiverHitTypes.MovingColHeader;
            owner.SetInternalCapture(this);
        }
    }

    public void OnMouseDoubleClick(MouseEventArgs e)
    {
    }

    public void OnMouseEnter(System.EventArgs e)
    {
    }

    public void OnMouseLeave(System.EventArgs e)
    {
        hitState = DummyReceiverHitTypes.None;
    }

    public void OnMouseMove(MouseEventArgs e)
    {
        // Hover feedback: the cursor changes even when no drag is active. The switch below only
        // resizes when a drag was started by a press.
        if (RightMostColumnsSplitterHit(e.Location))
        {
            owner.Cursor = Cursors.VSplit;
        }
        else if (ColumnHeaderBottomHit(e.Location))
        {
            owner.Cursor = Cursors.HSplit;
        }
        switch (hitState)
        {
            case DummyReceiverHitTypes.MovingRightMostColumn:
                owner.Cursor = Cursors.VSplit;
                // The last column's right edge follows the pointer X, so dragging to X = 250 sets
                // Right to 250.
                owner.Columns[owner.Columns.Count - 1].Right = e.X;
                break;
            case DummyReceiverHitTypes.MovingColHeader:
                owner.Cursor = Cursors.HSplit;
                owner.Header.ColumnHeader.Bottom = e.Y;
                break;
            default:
                break;
        }
    }

    public void OnMouseUp(MouseEventArgs e)
    {
        hitState = DummyReceiverHitTypes.None;
        owner.ReleaseInternalCapture();
    }

    public void OnRButtonDown(MouseEventArgs e)
    {
    }

    public InstrRegionType QueryHitPointEx(Point point)
    {
        InstrRegionType result = InstrRegionType.Background;
        if (RightMostColumnsSplitterHit(point) || ColumnHeaderBottomHit(point))
        {
            result = InstrRegionType.SplitterY;
        }
        return result;
    }

    public System.Drawing.Point TransformMouseCoordinates(System.Drawing.Point p)
    {
        return p;
    }

    private bool ColumnHeaderBottomHit(Point point)
    {
        // Only active while the array has no rows. With Bottom = 30, Y values 30 through 34
        // inclusive hit, a 5-pixel band.
        if (owner.Rows.Count == 0 && point.Y >= owner.Header.ColumnHeader.Bottom && point.Y <= owner.Header.ColumnHeader.Bottom + 4)
        {
            return true;
        }
            return false;
    }
    private bool RightMostColumnsSplitterHit(Point point)
    {
        // Requires no horizontal scroll and at least one column. X must lie in [Right, Right + 4),
        // so Right = 200 hits 200–203. Vertically, with no rows the point must be at or above the
        // header bottom. With rows it must be above the last row's bottom shifted by the vertical
        // scroll value.
        if (owner.HorizontalScrollValue == 0 && owner.Columns.Count > 0 && (point.X >= owner.Columns[owner.Columns.Count - 1].Right && point.X < owner.Columns[owner.Columns.Count - 1].Right + 4) && ((point.Y <= owner.Header.ColumnHeader.Bottom  && owner.Rows.Count == 0) || (owner.Rows.Count > 0  && owner.Rows[owner.Rows.Count - 1].Bottom - owner.VerticalScrollValue > point.Y)))
        {
            return true;
        }
        return false;
    }
}
