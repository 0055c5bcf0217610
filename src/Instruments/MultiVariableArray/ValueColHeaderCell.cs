/*
 * Column header cell for value columns, exposed to COM with IViColumnHeader as its default
 * interface. It adds the value column's menu to the inherited context menu and writes its own
 * serialization version marker.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.Layouter;


namespace torneTec.Visualization.Instruments.MultiVariableArray;


using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using torneTec.Runtime.InstrumentHandling.VisualizationTypeDefinitions.Extensions;

/// <summary>
/// A column header cell of a value column.
/// </summary>
[Serializable]
[ComVisible( true )]
[ClassInterface( ClassInterfaceType.None )]
[ComDefaultInterface( typeof( IViColumnHeader ) )]
public class ValueColHeaderCell : ColHeaderCell
{
        public ValueColHeaderCell( MultiVarArray variableArray, ColumnBase column )
            : base( variableArray, column )
        {
        }

        protected ValueColHeaderCell( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        public override ContextMenuStrip GetContextMenu( Point point )
        {
            ContextMenuStrip csMenu = base.GetContextMenu( point );

            // The 'as' cast gives null when the owning column is not a ValueColumn, and that null
            // is passed on to the menu.
            var cs = new ValueCellContextMenu( OwningIColumn as ValueColumn );

            return ContextMenuStripMerger.Merge( csMenu, cs, true );
        }

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            info.AddValue( "ValueColHeaderCellVersion", 1 );
        }
}
