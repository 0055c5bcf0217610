/*
 * Holds and paints the vertical header strip at the left of the array. The strip runs from the
 * column header's bottom down to the content's bottom edge, and its left edge and width are
 * stored. Changing Width clamps it, moves the content's left edge to the new width, marks the
 * array modified and raises PropertyChanged. Drawing fills a left-to-right gradient, then clips to
 * the strip and has each visible row's header cell paint itself.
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
public class RowHeaderArea : HeaderElement, IColumn, INotifyPropertyChanged
{
    #region Constructors and Destructor

    public RowHeaderArea( HeaderArea owner )
        : base( owner )
    {
        Left = 0;
        this.width = 20;
    }

    protected RowHeaderArea( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
        Left = info.GetInt32( "Left" );
        this.width = info.GetInt32( "Width" );
    }

    #endregion

    #region INotifyPropertyChanged Member

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region IColumn Member

    public int Bottom => Owner.VariableArray.ContentBoundsBottom;


    public Rectangle Bounds => new( Left, Top, Width, Height );


    public int Height => Bottom - Top;

        public int Left { get; set; }

        public int Right
        {
            get => Left + this.width;
            // Writes the field directly, so unlike setting Width it does not clamp, move the
            // content, mark the array modified or raise PropertyChanged. With Left 0, setting
            // Right to 50 gives width 50.
            set => this.width = value - Left;
        }

        /// <summary>
        /// Places the strip directly below the column header, so the corner cell occupies the space
        /// above it.
        /// </summary>
        public int Top => Owner.ColumnHeader.Bottom;

    /// <summary>
    /// Backing value for Width. The constructors write it directly, which skips the setter's
    /// content repositioning and modified flag.
    /// </summary>
    private int width;

    public int Width
    {
        get
        {
            return this.width;
        }
        set
        {
            value      = Math.Max( 0, value );
            this.width = value;
            // The content's left edge is set to the new width while its top stays where it is.
            Owner.VariableArray.RepositionContent( new Point( this.width, Owner.VariableArray.ContentBoundsTop ) );
            Owner.VariableArray.SetModified();
            OnPropertyChanged();
        }
    }

    public void Delete()
    {
        //dummy for DSO behaviour.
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
                   LinearGradientMode.Horizontal ) )
        {
            var cb = new ColorBlend();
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
            // Begin sits at the left edge, Middle at 80% of the width and End at the right edge.
            lgb.InterpolationColors = cb;

            e.Graphics.FillRectangle( lgb, bounds );
        }

        // Draw header cells: clip the graphics to the area we
        // want to draw into.
        Region oldClip = e.Graphics.Clip;
        // Clipping keeps row header cells from painting outside the strip. The earlier clip is
        // restored afterwards.
        e.Graphics.IntersectClip( bounds );

        Owner.VariableArray.GetIndicesOfFirstAndLastVisibleRow( out int indexOfFirstVisibleRow, out int indexOfLastVisibleRow );

            // Both indices are inclusive. If the first exceeds the last, no row header is drawn.
            for ( int i = indexOfFirstVisibleRow; i <= indexOfLastVisibleRow; i++ )
            {
                Owner.VariableArray.Rows[i].Header.Draw( e );
            }

        e.Graphics.Clip = oldClip;
    }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        base.GetObjectData( info, context );
        info.AddValue( "RowHeaderAreaVersion", 1 );
        info.AddValue( "Left", Left );
        info.AddValue( "Width", this.width );
    }

    public void MaximizeColumnWidth()
    {
        //dummy for DSO behaviour.
    }

    public void NotifyColumnCollectionLeftChanged()
    {
        //dummy for DSO behaviour.
    }

    public void OptimizeColumnWidth()
    {
        // Goes through the Width setter, restoring the constructor's default of 20 and
        // repositioning the content.
        Width = 20;
    }

        public void OptimizeColumnWidthLeft()
        {
            //dummy for DSO behaviour.
        }
        #endregion

    protected void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
        PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }
}
