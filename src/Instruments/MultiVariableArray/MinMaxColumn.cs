/*
 * Defines a grid column whose cells are MinMaxCell instances, with a default width of 80 and a
 * localized description. It reports its column type through IColumnInternal and adds only a
 * version marker to the base serialization data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Visualization.Automation.Internal;
using CommonTypes = torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	[Serializable]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(torneTec.Visualization.Automation.IViColumn))]
	[ComVisible(true)]
	public class MinMaxColumn : ColumnBase, IColumnInternal
	{
		public MinMaxColumn (MultiVarArray owner)
			: base (owner)
		{
		}
		protected MinMaxColumn (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}

		public override int DefaultWidth
		{
			get
			{
				return 80;
			}
		}

		public override string Description
		{
			get
			{
				return Properties.Resources.MinMaxColumn;
			}
		}

		CommonTypes.VariableArrayColumnTypeConstants IColumnInternal.ColumnType
		{
			get
			{
				return CommonTypes.VariableArrayColumnTypeConstants.MinMaxCell;
			}
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// No column state beyond the base class is saved, so the serialization constructor
			// reads nothing extra.
			info.AddValue("MinMaxColumnVersion", 1);
		}

		[SuppressMessage("Microsoft.Globalization", "CA1305")]
		internal override GridCell CreateCell (Row row)
		{
			// Called once per row to build this column's cell from the owning array, the row and
			// this column.
			return new MinMaxCell (this.VariableArray, row, this);
		}
	}
}
