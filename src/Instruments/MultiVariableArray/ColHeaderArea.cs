/*
 * Paints and sizes the horizontal header strip above the content. The strip starts at the right
 * edge of the row header and ends at the array's right content edge. Its height is the only stored
 * size. Changing it through Height or Bottom moves the content top down to the new height, marks
 * the array modified and raises PropertyChanged. Drawing fills a vertical gradient, then clips to
 * the strip and has each visible column's header cell paint itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

[Serializable]
public class ColHeaderArea : HeaderElement, IRow, INotifyPropertyChanged
{
    /// <summary>
    /// Backing value for Height. The constructors write it directly, so restoring it does not move
    /// the content or mark the array modified.
    /// </summary>
    private int height;


    public ColHeaderArea( HeaderArea owner )
        : base( owner )
    {
        Top           = 0;
        this.height = 20;
    }

    protected ColHeaderArea( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
        Top           = info.GetInt32( "Top" );
        this.height = info.GetInt32( "Height" );
    }

    #region INotifyPropertyChanged Member

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region IRow Member

    public int Bottom
    {
        get { return Top + Height; }
        // Goes through the Height setter. With Top 0, setting Bottom to 35 gives Height 35, and a
        // Bottom above Top clamps the height to 0.
        set { Height = value - Top; }
    }

    public Rectangle Bounds => new( Left, Top, Width, Height );


    public int Height
    {
        get
        {
            return this.height;
        }
        set
        {
            // Negative heights clamp to 0. The content is then moved so its top starts at this
            // height while its left edge stays where it is.
            value        = Math.Max( 0, value );
            this.height = value;
            Owner.VariableArray.RepositionContent( new Point(
                Owner.VariableArray.ContentBoundsLeft,
                this.height ) );
            Owner.VariableArray.SetModified();
            // CallerMemberName supplies "Height" as the property name.
            OnPropertyChanged();
        }
    }


    public bool IsSelected => false;

    /// <summary>
    /// The strip starts where the row header ends. Width can therefore drop to zero or below when
    /// the content's right edge lies left of that point, and Draw then skips painting.
    /// </summary>
    public int Left => Owner.RowHeader.Right;
    public int Right => Owner.VariableArray.ContentBoundsRight;
    public int Top { get;set; }

    public virtual VisualizationState VisualizationState => VisualizationState.Running;

    public int Width => Right - Left;

    public void Deselect()
    {
    }

    public void Draw( PaintEventArgs e )
    {
        var bounds = new Rectangle( Left, Top, Width, Height );

        if ( bounds.Width <= 0 || bounds.Height <= 0 || !e.ClipRectangle.IntersectsWith( bounds ) )
        {
            return;
        }

        // Draw background
        using ( var lgb = new LinearGradientBrush(
                   bounds,
                   Owner.VariableArray.ColorProvider.HeaderGradientBegin,
                   Owner.VariableArray.ColorProvider.HeaderGradientEnd,
                   90 ) )
        {
            var cb = new ColorBlend();
            // Begin sits at the top, Middle at 80% of the height and End at the bottom. The
            // 90-degree angle makes the gradient run downward.
            cb.Colors = [
                           Owner.VariableArray.ColorProvider.HeaderGradientBegin,
                           Owner.VariableArray.ColorProvider.HeaderGradientMiddle,
                           Owner.VariableArray.ColorProvider.HeaderGradientEnd,
                       ];

            cb.Positions = [
                               0,
                               .8f,
                               1,
                           ];

            lgb.InterpolationColors = cb;

            e.Graphics.FillRectangle( lgb, bounds );
        }

        // Draw header cells: clip the graphics to the area we
        // want to draw into.
        Region oldClip = e.Graphics.Clip;
        // Clipping keeps column header cells that reach past the strip from painting outside it.
        // The previous clip is restored afterwards, so later painting is unaffected.
        e.Graphics.IntersectClip( bounds );

        Owner.VariableArray.GetIndicesOfFirstAndLastVisibleColumn(
            out int indexOfFirstVisibleColumn,
            out int indexOfLastVisibleColumn );

            // Both indices are inclusive. If the first exceeds the last, no header cell is drawn.
            for ( int i = indexOfFirstVisibleColumn; i <= indexOfLastVisibleColumn; i++ )
            {
                Owner.VariableArray.Columns[i].Header.Draw( e );
            }

        e.Graphics.Clip = oldClip;
    }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        base.GetObjectData( info, context );
        info.AddValue( "ColHeaderAreaVersion", 1 );
        info.AddValue( "Top", Top );
        info.AddValue( "Height", this.height );
    }

    public void NotifyRowCollectionTopChanged()
    {
        Console.Beep();
    }

    public void OptimizeRowHeight()
    {
        //dummy placeholder to realize dso behaviour
    }

    public void OptimizeRowHeightTop()
    {
        //dummy placeholder to realize dso behaviour
    }

    public void Select()
    {
    }

        public void SelectMulti()
        {
        }
        #endregion

    protected void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
        PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }
}
