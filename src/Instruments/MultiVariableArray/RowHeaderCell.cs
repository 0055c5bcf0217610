/*
 * Header cell at the left of one row. It takes its vertical position and height from that row and
 * its horizontal position and width from the row header strip, and it may draw an icon for the
 * row's variable. Its geometry is kept unscrolled: drawing and invalidation subtract the array's
 * vertical scroll value and mouse input adds it back, so hit tests use the same coordinates. A
 * double click on its content configures the row, and hit queries report the content as a variable
 * label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using torneTec.Runtime.InstrumentHandling.VisualizationTypeDefinitions.Extensions;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// A class representing a row header cell.
/// </summary>
[Serializable]
public partial class RowHeaderCell : HeaderCell
{
    private readonly Row row;

    /// <summary>
    /// Icon drawn centred in the cell. GetObjectData does not write it; InitIcon sets it for rows
    /// that are VariableRow instances with a variable manager.
    /// </summary>
    private Image image;

    public RowHeaderCell( MultiVarArray variableArray, Row row )
        : base( variableArray, CellHitTypes.SplitterRight | CellHitTypes.Content )
    {
        this.row = row;
        InitRowHeaderCell();
    }

    protected RowHeaderCell( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
        this.row = info.GetValue<Row>( "OwningRow" );
    }

    [Browsable( false )]
    public override int Height => this.row.Height;

    [Browsable( false )]
    public override int Left => this.row.VariableArray.Header.RowHeader.Left;

    [Browsable( false )]
    public override IColumn OwningIColumn => VariableArray.Header.RowHeader;

    [Browsable( false )]
    public override IRow OwningIRow => this.row;


    [Browsable( false )]
    public override int PreferredHeight => VariableArray.FontProvider.RowHeaderFont.Height;

    [Browsable( false )]
    public override int Top => this.row.Top;

    [Browsable( false )]
    public override int Width => this.row.VariableArray.Header.RowHeader.Width;

    public override void Draw( PaintEventArgs e )
    {
        base.Draw( e );

        Rectangle bounds = Bounds;
        RemoveScrollOffset( ref bounds );

        if ( !e.ClipRectangle.IntersectsWith( bounds ) || bounds.Width <= 0 || bounds.Height <= 0 ||
             this.image == null )
        {
            return;
        }

        if ( !VariableArray.Enabled )
        {
            return;
        }

        Size bitmapSize = this.image.Size;

        // A cell smaller than the icon shrinks the icon to a square whose side is the cell's
        // smaller dimension. A 30 x 16 cell with a 20 x 20 icon uses 16 x 16.
        if ( Bounds.Width < bitmapSize.Width || Bounds.Height < bitmapSize.Height )
        {
            bitmapSize = new Size(
                Math.Min( Bounds.Width, Bounds.Height ),
                Math.Min( Bounds.Width, Bounds.Height ) );
        }

        bounds.Inflate( -1, -1 );
        bounds.Offset( -1, 0 );

        // Centres the icon on the cell. For Bounds (0, 100, 30, 16), no scroll and a 16 x 16 icon,
        // the inset rectangle is (0, 101, 28, 14) and the result is (7, 101, 16, 14).
        bounds = new Rectangle(
            bounds.X - (bitmapSize.Width / 2) + (Bounds.Width / 2),
            bounds.Y - (bitmapSize.Height / 2) + (Bounds.Height / 2),
            Math.Min( bitmapSize.Width, bounds.Width ),
            Math.Min( bitmapSize.Width, bounds.Height ) );

        e.Graphics.DrawImage( this.image, bounds );
    }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        base.GetObjectData( info, context );
        info.AddValue( "RowHeaderCellVersion", 1 );
        info.AddValue( "OwningRow", this.row );
    }

    public override bool IsConfigurable()
    {
        return false;
    }

    public override void OnDeserialization( object sender )
    {
      base.OnDeserialization( sender );
      this.InitRowHeaderCell();
      // Restores the same hit areas that the public constructor passes to the base.
      this.AllowedHitAreas = CellHitTypes.Content | CellHitTypes.SplitterRight;
    }

    public override void OnMouseDoubleClick( MouseEventArgs e )
    {
        // Splitter hits fall through to the base handling.
        if ( QueryHitPoint( new Point( e.X, e.Y ) ) == CellHitTypes.Content )
        {
            this.row?.Configure();
        }
        else
        {
            base.OnMouseDoubleClick( e );
        }
    }

    public override InstrRegionType QueryHitPointEx( Point point )
    {
        InstrRegionType irt = base.QueryHitPointEx( point );

        if ( irt == InstrRegionType.Content )
        {
            irt = InstrRegionType.VariableLabel;
        }

        return irt;
    }

    public override Point TransformMouseCoordinates( Point p )
    {
        // Adds the vertical scroll back, so a point on screen maps to unscrolled cell coordinates.
        // With scroll 150, y 50 becomes 200.
        return new Point( p.X, p.Y + VariableArray.VerticalScrollValue );
    }

    protected internal void ReInit()
    {
      this.InitRowHeaderCell();
    }

    protected override Rectangle GetPosition()
    {
        return new Rectangle( Left, Top, Width, Height );
    }

    protected override void RemoveScrollOffset( ref Rectangle bounds )
    {
        // Moves unscrolled geometry to its screen position. A row at Top 200 with scroll 150 is
        // drawn at y 50.
        bounds.Offset( 0, -this.row.VariableArray.VerticalScrollValue );
    }

    protected override void RemoveScrollOffset( ref Point pos )
    {
        pos.Offset( 0, -this.row.VariableArray.VerticalScrollValue );
    }

    private void InitIcon()
    {
        // Rows that are not VariableRow instances, or that have no variable manager, keep their
        // current image.
        if ( this.row is not VariableRow row || row.VariableManager == null )
        {
            return;
        }

      this.image = VariableCharacteristicsImageProvider.GetBitmap(row.VariableManager);
    }

    private void RowHeaderCell_VariableChanged( object sender, EventArgs e )
    {
        InitIcon();
        Invalidate();
    }
}
