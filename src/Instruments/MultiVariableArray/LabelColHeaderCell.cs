/*
 * A header cell for a label column that adds only its own display name and a version entry in the
 * serialized data to the base column header cell. COM clients see it only through IViColumnHeader,
 * because ClassInterfaceType.None generates no class interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// A column header cell of a label column.
/// </summary>
[Serializable]
[ComVisible( true )]
[ClassInterface( ClassInterfaceType.None )]
[ComDefaultInterface( typeof( IViColumnHeader ) )]
public class LabelColHeaderCell : ColHeaderCell
{
        /// <summary>
        /// The parameter type restricts this header to label columns.
        /// </summary>
        public LabelColHeaderCell( MultiVarArray variableArray, LabelColumn column )
            : base( variableArray, column )
        {
        }

        /// <summary>
        /// The base class restores all state, since this class writes nothing but a version number.
        /// </summary>
        protected LabelColHeaderCell( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }

        public override string GetDisplayName()
        {
            return Resources.LabelColHeaderCell;
        }

        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            // The deserialization constructor above does not read this value back.
            info.AddValue( "LabelColHeaderCellVersion", 1 );
        }
}
