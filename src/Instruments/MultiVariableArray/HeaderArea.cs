/*
 * Groups the three header parts of a multi-variable array: the corner cell, the column header
 * strip and the row header strip. Each part is created with this object as its owner, so the parts
 * read each other's geometry through it. Painting hands off to each part in turn, and each part
 * decides for itself whether it lies in the repaint region.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using torneTec.Runtime.InstrumentHandling.VisualizationTypeDefinitions.Extensions;


namespace torneTec.Visualization.Instruments.MultiVariableArray;

[Serializable]
public class HeaderArea : MvaElement
{
    public HeaderArea( MultiVarArray owner )
        : base( owner )
    {
        RootCell = new HeaderRootCell( this );
        ColumnHeader = new ColHeaderArea( this );
        RowHeader = new RowHeaderArea( this );
    }

    protected HeaderArea( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
        // The keys read here must match the keys written in GetObjectData.
        RootCell = info.GetValue<HeaderRootCell>( "RootCell" );
        ColumnHeader = info.GetValue<ColHeaderArea>( "ColHeaderArea" );
        RowHeader = info.GetValue<RowHeaderArea>( "RowHeaderArea" );
    }

    public ColHeaderArea ColumnHeader { get; }

    public HeaderRootCell RootCell { get; }

    public RowHeaderArea RowHeader { get; }

        /// <summary>
        /// Draw the header area.
        /// </summary>
        public override void Draw(PaintEventArgs e)
        {
            // Draw the empty rectangle on the root HeaderComponents canvas.
            RootCell.Draw(e);

            // Paint the column HeaderComponents.
            ColumnHeader.Draw(e);

            // Paint the row HeaderComponents.
            RowHeader.Draw(e);
        }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
        base.GetObjectData( info, context );
        // Only written; the deserialization constructor does not read it.
        info.AddValue( "HeaderAreaVersion", 1 );
        info.AddValue( "RootCell", RootCell );
        info.AddValue( "ColHeaderArea", ColumnHeader );
        info.AddValue( "RowHeaderArea", RowHeader );
    }
}
