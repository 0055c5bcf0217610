/*
 * Defines a grid column whose value cells share one display kind, held in CellType. That kind
 * picks the default width, the description suffix and the concrete cell class that CreateCell
 * builds for each row. ChangeCellType switches the kind for the whole column by replacing the cell
 * in every row under an update lock, then repaints the header and may refit the width. The kind is
 * saved and restored through serialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	[Serializable]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(torneTec.Visualization.Automation.IViColumn))]
	[ComVisible(true)]
	public class ValueColumn : ColumnBase, IValueCellTypeAccess
	{
		public ValueColumn (MultiVarArray owner)
			: base (owner)
		{
			// Without an explicit kind, the column starts as alphanumeric input.
			this.CellType = ValueCellTypes.Alphanumeric;
		}

		public ValueColumn (MultiVarArray owner, ValueCellTypes cellType)
			: base (owner)
		{
			this.CellType = cellType;
		}

		protected ValueColumn (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
			CellType = info.GetValue<ValueCellTypes>("CellType");
		}

		/// <summary>
		/// Written only by the constructors, the DefaultCellType setter and ChangeCellType.
		/// </summary>
		public ValueCellTypes CellType
		{
			get;
			private set;
		}

		public ValueCellTypes DefaultCellType
		{
			get
			{
				return this.CellType;
			}
			// This changes only the kind used for cells created later; existing cells keep their
			// class until ChangeCellType replaces them.
			set
			{
				this.CellType = value;
			}
		}

		public override int DefaultWidth
		{
			get
			{
				// A kind without a case keeps 100; for example, Bitfield gives 200 and LED gives
				// 50.
				int width = 100;
				switch (this.CellType)
				{
					case ValueCellTypes.Alphanumeric:
						width = 120;
						break;
					case ValueCellTypes.Bar:
						width = 120;
						break;
					case ValueCellTypes.Bitfield:
						width = 200;
						break;
					case ValueCellTypes.CheckButton:
						width = 100;
						break;
					case ValueCellTypes.LED:
						width = 50;
						break;
					case ValueCellTypes.PushButton:
					case ValueCellTypes.OnOffButton:
						width = 120;
						break;
					case ValueCellTypes.SelectionBox:
						width = 120;
						break;
					case ValueCellTypes.Slider:
						width = 120;
						break;
					case ValueCellTypes.Display:
						width = 120;
						break;
				}
				return width;
			}
		}

		public override string Description
		{
			get
			{
				// Example: for Bar the result is the ValueColumn resource, then " (", the Bar
				// resource and ")"; a kind without a case leaves empty parentheses.
				string description = Properties.Resources.ValueColumn + " (";
				switch (this.CellType)
				{
					case ValueCellTypes.Alphanumeric:
						description += Properties.Resources.AlphaNumericInput;
						break;
					case ValueCellTypes.Bitfield:
						description += Properties.Resources.Bitfield;
						break;
					case ValueCellTypes.LED:
						description += Properties.Resources.LED;
						break;
					case ValueCellTypes.Bar:
						description += Properties.Resources.Bar;
						break;
					case ValueCellTypes.Slider:
						description += Properties.Resources.Slider;
						break;
					case ValueCellTypes.CheckButton:
						description += Properties.Resources.CheckButton;
						break;
					case ValueCellTypes.PushButton:
						description += Properties.Resources.PushButton;
						break;
					case ValueCellTypes.OnOffButton:
						description += Properties.Resources.OnOffButton;
						break;
					case ValueCellTypes.SelectionBox:
						description += Properties.Resources.SelectionBox;
						break;
					case ValueCellTypes.Display:
						description += Properties.Resources.Display;
						break;
				}
				description += ")";
				return description;
			}
		}

		public void ChangeCellType (ValueCellTypes type, bool optimizeColumn)
		{
			this.CellType = type;
			// The index is looked up once, and each row's cell at that position must be a
			// ValueColumnElement for the cast below.
			int index = this.VariableArray.Columns.IndexOf(this);
			// The lock is held across the cell swaps, the header repaint and the width fit, and
			// the using block releases it even when an exception is thrown.
			using (new UpdateLock(this.VariableArray))
			{
				// Each cell is replaced with optimizeColumn set to false, so the width is fitted
				// at most once, after all rows are done.
				foreach (Row r in this.VariableArray.Rows)
				{
					((ValueColumnElement)r[index]).ChangeCellType(this.CellType, false);
				}
				this.Header.Invalidate();
				if (optimizeColumn)
					this.OptimizeColumnWidth();
			}
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ValueColumnVersion", 1);
			// CellType is saved so that the serialization constructor can restore it.
			info.AddValue("CellType", this.CellType);
		}

		[SuppressMessage("Microsoft.Globalization", "CA1305")]
		internal override GridCell CreateCell (Row row)
		{
			GridCell cell = null;
			// A kind without a case leaves the result null.
			switch (this.CellType)
			{
				case ValueCellTypes.Alphanumeric:
					cell = new AlphanumericValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.Bar:
					cell = new BarValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.Bitfield:
					cell = new BitfieldValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.CheckButton:
					cell = new CheckButtonValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.LED:
					cell = new LedValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.OnOffButton:
					cell = new OnOffButtonValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.PushButton:
					cell = new PushButtonValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.SelectionBox:
					cell = new SelectionBoxValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.Slider:
					cell = new SliderValueCell(this.VariableArray, row, this);
					break;
				case ValueCellTypes.Display:
					cell = new DisplayValueCell(this.VariableArray, row, this);
					break;
			}
			return cell;
		}

		protected override ColHeaderCell CreateHeaderCell ()
		{
			// The header gets a value-specific header cell instead of the base one.
			return new ValueColHeaderCell (this.VariableArray, this);
		}
	}
}
