/*
 * Defines a grid column whose cells are RangeCheckCell instances, with a default width of 100 and
 * a localized description. It reports its column type through IColumnInternal and adds only a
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
	public class RangeCheckColumn : ColumnBase, IColumnInternal
	{
		public RangeCheckColumn (MultiVarArray owner)
			: base (owner)
		{
		}
		protected RangeCheckColumn (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}

		public override int DefaultWidth
		{
			get
			{
				return 100;
			}
		}

		public override string Description
		{
			get
			{
				return Properties.Resources.RangeCheckColumn;
			}
		}

		CommonTypes.VariableArrayColumnTypeConstants IColumnInternal.ColumnType
		{
			get
			{
				return CommonTypes.VariableArrayColumnTypeConstants.RangeCheckCell;
			}
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// No column state beyond the base class is saved, so the serialization constructor
			// reads nothing extra.
			info.AddValue("RangeCheckColumnVersion", 1);
		}

		[SuppressMessage("Microsoft.Globalization", "CA1305")]
		internal override GridCell CreateCell (Row row)
		{
			// Called once per row to build this column's cell from the owning array, the row and
			// this column.
			return new RangeCheckCell (this.VariableArray, row, this);
		}
	}
}
