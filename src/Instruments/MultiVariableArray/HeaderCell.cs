/*
 * Shared base for header cells. It draws the bottom and right border lines of each cell, adds a
 * focus rectangle when the cell is focused, and derives Bottom and Right from position and size.
 * Drawing and invalidation both first shift the cell's rectangle through RemoveScrollOffset, which
 * derived cells override to match how they scroll.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;


namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Base class for the header cells.
/// </summary>
[Serializable]
public abstract class HeaderCell : CellBase
{
    /// <summary>
    /// A constructor.
    /// </summary>
    /// <param name="variableArray">The <see cref="MultiVarArray"/> the object belongs to.</param>
    protected HeaderCell( MultiVarArray variableArray, CellHitTypes allowedHitTypes )
        : base( variableArray, allowedHitTypes )
    {
    }

    protected HeaderCell( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
    }

    #region IConfigurable Members

    public override void Configure()
    {
        VariableArray.ConfigureObject( this, GetDisplayName() );
    }

    #endregion

    #region IDrawable Members

    public override void Draw( PaintEventArgs e )
    {
        base.Draw( e );

        Rectangle bounds = Bounds;

        // Converts the cell's unscrolled position into where it currently appears on the control.
        RemoveScrollOffset( ref bounds );

        // The border lines sit on the last pixel row and column inside the cell, at Bottom - 1 and
        // Right - 1.
        e.Graphics.DrawLine(
            VariableArray.PenProvider.CellBorder,
            bounds.Left - 1,
            bounds.Bottom - 1,
            bounds.Right - 1,
            bounds.Bottom - 1 );

        e.Graphics.DrawLine(
            VariableArray.PenProvider.CellBorder,
            bounds.Right - 1,
            bounds.Top - 1,
            bounds.Right - 1,
            bounds.Bottom - 1 );

        if ( !IsFocused )
        {
            return;
        }

        {
            // For bounds (10, 40, 50, 20) this yields (10, 40, 48, 18). DrawRectangle covers one
            // pixel more than the width, so the focus frame spans x 10 to 58 and ends just inside
            // the right border at x 59.
            bounds.Inflate( -1, -1 );
            bounds.Offset( -1, -1 );
            e.Graphics.DrawRectangle( VariableArray.PenProvider.FocusBorder, bounds );
        }
    }

    #endregion

    [Browsable( false )]
    public override int Bottom => Top + Height;

    public override string GetDisplayName()
    {
        return Resources.HeaderCell;
    }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        base.GetObjectData( info, context );
        info.AddValue( "HeaderCellVersion", 1 );
    }

    public override bool IsConfigurable()
    {
        return true;
    }

    [Browsable( false )]
    public override int PreferredWidth => 10;

    [Browsable( false )]
    public override int Right => Left + Width;

    internal override void Invalidate( Rectangle invalid )
    {
        RemoveScrollOffset( ref invalid );

        // Offsetting does not change the size, so only a rectangle that was already empty on entry
        // is dropped here.
        if ( invalid.Width > 0 && invalid.Height > 0 )
        {
            VariableArray.Invalidate( invalid );
        }
    }
}
