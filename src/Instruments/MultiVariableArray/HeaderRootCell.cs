/*
 * Paints and handles the mouse for the corner cell where the row header and column header strips
 * meet; its position and size come from those two strips. A press near its right or bottom edge
 * starts a drag that resizes the row header width or the column header height, and the array holds
 * the mouse capture until release. Without a drag, mouse moves only switch the cursor, a click
 * selects all rows, and a double click resizes or optimises depending on where it lands.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using torneTec.Visualization.Common;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// The empty rectangle on the top-left corner of the instrument.
/// </summary>
[Serializable]
public class HeaderRootCell : HeaderElement, IInstrumentMouseInputReceiver, IMouseInputReceiver, IMenuProvider
{
    /// <summary>
    /// Drag mode. OnLButtonDown sets it, and mouse up or mouse leave clears it. OnMouseMove resizes
    /// only while it is not None.
    /// </summary>
    private CellStates cellState;

    /// <summary>
    /// Hit type from the previous idle mouse move. It is used to reset the cursor only when the
    /// pointer arrives from a non-content area.
    /// </summary>
    private CellHitTypes lastQhp;

    public HeaderRootCell( HeaderArea owner )
        : base( owner )
    {
    }

    protected HeaderRootCell( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
    }

    public int Bottom => Owner.ColumnHeader.Bottom;

    public Rectangle Bounds => new( Left, Top, Width, Height );


    public int Height => Owner.ColumnHeader.Height;


    public int Left => Owner.RowHeader.Left;
    public int Right => Owner.RowHeader.Right;

    public int Top => Owner.ColumnHeader.Top;

    public int Width => Owner.RowHeader.Width;

    public void Draw( PaintEventArgs e )
    {
        // If not in clip rectangle, return;
        if ( !e.ClipRectangle.IntersectsWith( Bounds ) || Bounds.Width <= 0 || Bounds.Height <= 0 )
        {
            return;
        }

        var b = new Rectangle( Left, Top, Width, Height );
        // The ellipse is twice the cell's size, with its top-left corner at the cell's corner
        // shifted left by 6% of the width. For Width 100 the offset is 6, so the ellipse's centre
        // lies at Left + 94 on the cell's bottom edge, and the cell shows mostly the ellipse's
        // upper-left quarter.
        var c = new Rectangle( Left, Top, Width * 2, Height * 2 );
        var xOffset = (int)(Width * 0.06);
        c.Offset( -xOffset, 0 );
        using ( var gp = new GraphicsPath() )
        {
            gp.AddEllipse( c );

            using ( var gradientBrush = new PathGradientBrush( gp ) )
            {
                gradientBrush.SurroundColors = new[]
                                      {
                                          Owner.VariableArray.ColorProvider.HeaderGradientBegin
                                      };
                gradientBrush.CenterColor = Owner.VariableArray.ColorProvider.HeaderGradientEnd;

                var colors = new[]
                             {
                                 Owner.VariableArray.ColorProvider.HeaderGradientBegin,
                                 Owner.VariableArray.ColorProvider.HeaderGradientMiddle,
                                 Owner.VariableArray.ColorProvider.HeaderGradientEnd,
                             };
                var cb = new ColorBlend();
                cb.Colors = colors;
                cb.Positions = new[] { 0, .8f, 1 };
                // With a path gradient the blend runs from the ellipse's edge (position 0, Begin)
                // to its centre (position 1, End), with Middle at 80%.
                gradientBrush.InterpolationColors = cb;

                // Draw the header rect.
                e.Graphics.FillRectangle( Owner.VariableArray.BrushProvider.HeaderGradientBegin, b );
                // The solid fill before this covers the parts of the cell outside the ellipse,
                // which the path gradient brush leaves unpainted.
                e.Graphics.FillRectangle( gradientBrush, b );

                e.Graphics.DrawLine(
                    Owner.VariableArray.PenProvider.CellBorder,
                    Left - 1,
                    Bottom - 1,
                    Right - 1,
                    Bottom - 1 );

                e.Graphics.DrawLine(
                    Owner.VariableArray.PenProvider.CellBorder,
                    Right - 1,
                    Top - 1,
                    Right - 1,
                    Bottom - 1 );
            }
        }
    }

    /// <summary>
    /// The point is ignored; the menu does not depend on where the cell was clicked.
    /// </summary>
    public ContextMenuStrip GetContextMenu( Point point )
    {
        //instead using point
        return GetContextMenu();
    }

    public ContextMenuStrip GetContextMenu()
    {
        return ContextMenuStripMerger.Merge(
            new HeaderRootCellContextMenu(),
            new ColumnContextMenu(
                Owner.VariableArray.Columns,
                Owner.VariableArray.Columns.Count ),
            false );
    }

    public ContextMenuStrip GetContextMenuAndPosition( out Point point )
    {
        point = new Point( 0, 0 );
        return GetContextMenu();
    }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        base.GetObjectData( info, context );
        info.AddValue( "HeaderRootCellVersion", 1 );
    }

    public virtual InstrRegionType QueryHitPointEx( Point point )
    {
        return InstrRegionType.Area;
    }

    void IMouseInputReceiver.OnLButtonDown( MouseEventArgs e )
    {
        CellHitTypes qhp = QueryHitPoint( e.Location );

        // Only splitter hits start a drag and take the internal capture. A Content hit selects all
        // rows, and None does nothing.
        switch ( qhp )
        {
            case CellHitTypes.SplitterBottom:
                cellState = CellStates.MovingSplitterBottom;
                Owner.VariableArray.SetInternalCapture( this );
                break;

            case CellHitTypes.SplitterRight:
                cellState = CellStates.MovingSplitterRight;
                Owner.VariableArray.SetInternalCapture( this );
                break;

            case CellHitTypes.Content:
                Owner.VariableArray.Rows.SelectAllRows();
                break;
        }
    }

    void IMouseInputReceiver.OnMouseDoubleClick( MouseEventArgs e )
    {
        if ( !VisualizationFeatures.Full )
        {
            return;
        }

        CellHitTypes qhp = QueryHitPoint( new Point( e.X, e.Y ) );

        switch ( qhp )
        {
            case CellHitTypes.SplitterBottom:
                Owner.ColumnHeader.OptimizeRowHeight();
                break;

            case CellHitTypes.SplitterRight:
                Owner.RowHeader.OptimizeColumnWidth();
                break;

            // Covers Content as well as None, so a double click anywhere off the splitters
            // optimises the instrument width.
            default:
                Owner.VariableArray.OptimizeInstrumentWidth();
                break;
        }
    }

    void IMouseInputReceiver.OnMouseEnter( EventArgs e )
    {
        // No default action
    }

    void IMouseInputReceiver.OnMouseLeave( EventArgs e )
    {
        // Leaving ends any drag state but does not release the capture; only OnMouseUp does that.
        cellState = CellStates.None;
    }

    void IMouseInputReceiver.OnMouseMove( MouseEventArgs e )
    {
        switch ( cellState )
        {
            case CellStates.None:
                {
                    CellHitTypes qhp = QueryHitPoint( new Point( e.X, e.Y ) );

                    switch ( qhp )
                    {
                        case CellHitTypes.SplitterBottom:
                            Owner.VariableArray.Cursor = Cursors.HSplit;
                            break;

                        case CellHitTypes.SplitterRight:
                            Owner.VariableArray.Cursor = Cursors.VSplit;
                            break;

                        case CellHitTypes.Content:
                            // Over content the cursor is reset only when the last move was over a
                            // splitter. Moving within content or arriving from outside leaves the
                            // cursor untouched.
                            if ( lastQhp is not (CellHitTypes.Content or CellHitTypes.None) )
                            {
                                Owner.VariableArray.Cursor = Cursors.Default;
                            }

                            break;

                        default:
                            Owner.VariableArray.Cursor = Cursors.Default;
                            break;
                    }

                    lastQhp = qhp;
                }
                break;

            case CellStates.MovingSplitterBottom:
                {
                    Owner.VariableArray.Cursor = Cursors.HSplit;

                    // The height follows the pointer relative to the cell's top. With Top 0 and
                    // the mouse at y 35, the column header becomes 35 high; a pointer above Top
                    // gives 0.
                    var height = e.Y - Top;
                    height = Math.Max( 0, height );
                    Owner.ColumnHeader.Height = height;
                }
                break;

            case CellStates.MovingSplitterRight:
                {
                    Owner.VariableArray.Cursor = Cursors.VSplit;

                    // The width works the same way: with Left 0 and the mouse at x -5, the row
                    // header width clamps to 0.
                    int width = Math.Max( 0, e.X - Left );
                    Owner.RowHeader.Width = width;
                }
                break;
        }
    }

    void IMouseInputReceiver.OnMouseUp( MouseEventArgs e )
    {
        cellState = CellStates.None;
        Owner.VariableArray.ReleaseInternalCapture();
    }

    void IMouseInputReceiver.OnRButtonDown( MouseEventArgs e )
    {
        // Nothing to do
    }

    Point IMouseInputReceiver.TransformMouseCoordinates( Point p )
    {
        // The corner cell does not scroll, so mouse coordinates are used unchanged.
        return p;
    }

    protected CellHitTypes QueryHitPoint( Point p )
    {
        var cht = CellHitTypes.None;

        if ( !Bounds.Contains( p.X, p.Y ) )
        {
            return cht;
        }

        cht = CellHitTypes.Content;

        // The right splitter zone is checked first and wins in the corner. With Right 20 and
        // Bottom 20, x 15 is SplitterRight, x 14 at mid height is Content, and (10, 18) is
        // SplitterBottom.
        if ( Right - p.X < 6 && Right - p.X >= 0 )
        {
            cht = CellHitTypes.SplitterRight;
        }
        else if ( Bottom - p.Y < 3 && Bottom - p.Y >= 0 )
        {
            cht = CellHitTypes.SplitterBottom;
        }

        return cht;
    }
}
