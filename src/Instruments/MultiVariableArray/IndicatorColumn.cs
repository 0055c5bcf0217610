/*
 * Defines a grid column whose cells are IndicatorCell instances, with a fixed default width of 20
 * and a localized description. It reports its column type through IColumnInternal. Beyond the base
 * data it saves only a version marker, and it is rebuilt through the protected serialization
 * constructor.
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
	public class IndicatorColumn : ColumnBase, IColumnInternal
	{
		public IndicatorColumn (MultiVarArray owner)
			: base (owner)
		{
		}
		protected IndicatorColumn (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}

		public override int DefaultWidth
		{
			get
			{
				return 20;
			}
		}

		public override string Description
		{
			get
			{
				return Properties.Resources.IndicatorColumn;
			}
		}

		CommonTypes.VariableArrayColumnTypeConstants IColumnInternal.ColumnType
		{
			get
			{
				return CommonTypes.VariableArrayColumnTypeConstants.IndicatorCell;
			}
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Only a version number is added, since the column keeps no state of its own beyond
			// the base class.
			info.AddValue("IndicatorColumnVersion", 1);
		}

		internal override GridCell CreateCell (Row row)
		{
			// Called once per row to build this column's cell from the owning array, the row and
			// this column.
			return new IndicatorCell (this.VariableArray, row, this);
		}
	}
}
