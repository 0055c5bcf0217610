/*
 * Base for value cells of a variable row. It converts between the grid's cell kinds and the
 * automation enums, replaces itself with a cell of another kind, and orders cells by their
 * variable's value. RangeChecker reads and writes the owning VariableRow rather than a field of
 * the cell. Range state changes arrive through IRangeCheckOwner and go on to the row via
 * OnRangeExceededInternal, and each display refresh asks the checker to update its state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.PropertyGrid;
using CommonTypes = torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	[Serializable]
	public abstract class ValueColumnElement : ValueCell, IValueCellTypeAccess, IRangeCheckOwner, IComparable, IValueCellInternal, ICellInternal
	{
		protected ValueColumnElement (MultiVarArray owner, Row owningRow, ColumnBase owningCol)
			: base (owner, owningRow, owningCol)
		{
			// The range checker is stored on the row, so all cells of a row share it. The variable
			// manager's checker wins, then the row's own; a new one bound to the row is made only
			// when neither exists.
			this.RangeChecker = VariableManagerRangeCheck ?? this.RangeChecker ?? new RangeCheckObject((IRangeCheckOwner)this.Row, owner.ModifiedReceiver);
			// This runs for every cell constructed, so a checker taken over from the manager or
			// the row is initialised again by each new cell.
			this.RangeChecker?.InitRangeCheckObject();
		}

		protected ValueColumnElement (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
			// Archives of any other element version skip the range checker restore and leave the
			// row's checker as it is.
			if (info.GetInt32("ValueColumnElementVersion") != 1)
				return;

			// As in the other constructor, the manager's checker takes precedence, and the
			// archived one is read only when no checker is set yet.
			if (this.VariableManagerRangeCheck != null)
				this.RangeChecker = this.VariableManagerRangeCheck;

			if (this.RangeChecker == null)
				this.RangeChecker = info.GetValue<RangeCheckObject>("RangeChecker");
			this.RangeChecker?.InitRangeCheckObject();
		}

		[Browsable(false)]
		public abstract ValueCellTypes CellType
		{
			get;
		}

		[VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_CELLTYPE")]
		[VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_CELLTYPE")]
		[HelpID(503332919)]
		[SortOrder(100)]
		public CommonTypes.VariableArrayValueCellTypeConstants CurrentCellType
		{
			get
			{
				return ConvertTo(this.CellType);
			}
			set
			{
				// ChangeCellType puts a new cell into the row in place of this one, so this
				// instance has left the row by the time the instrument is notified; the
				// notification is skipped if either the row or the instrument is null.
				this.ChangeCellType(ConvertTo(value), false);
				this.Row?.Instrument?.OnObjectChanged();
			}
		}

		[Browsable(false)]
		public virtual RangeCheckObject RangeChecker
		{
			get
			{
				// The cast requires the owning row to be a VariableRow.
				return ((VariableRow)this.Row).RangeChecker;
			}
			set
			{
				((VariableRow)this.Row).RangeChecker = value;
			}
		}

		private static CommonTypes.VariableArrayValueCellTypeConstants ConvertTo(ValueCellTypes cellType)
		{
			// Any kind without a case, SelectionBox among them, maps to vavcAlphanumericInput.
			CommonTypes.VariableArrayValueCellTypeConstants type = CommonTypes.VariableArrayValueCellTypeConstants.vavcAlphanumericInput;
			switch (cellType)
			{
				case ValueCellTypes.Alphanumeric:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcAlphanumericInput;
					break;

				case ValueCellTypes.Bar:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcBar;
					break;

				case ValueCellTypes.Bitfield:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcBitfield;
					break;

				case ValueCellTypes.CheckButton:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcCheckButton;
					break;

				case ValueCellTypes.Display:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcDisplay;
					break;

				case ValueCellTypes.LED:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcLED;
					break;

				case ValueCellTypes.OnOffButton:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcOnOffButton;
					break;

				case ValueCellTypes.PushButton:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcPushButton;
					break;

				case ValueCellTypes.Slider:
					type = CommonTypes.VariableArrayValueCellTypeConstants.vavcSlider;
					break;
			}
			return type;
		}

		private static ValueCellTypes ConvertTo(CommonTypes.VariableArrayValueCellTypeConstants cellType)
		{
			// Any constant without a case maps to Alphanumeric.
			ValueCellTypes type = ValueCellTypes.Alphanumeric;
			switch (cellType)
			{
				case CommonTypes.VariableArrayValueCellTypeConstants.vavcAlphanumericInput:
					type = ValueCellTypes.Alphanumeric;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcBar:
					type = ValueCellTypes.Bar;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcBitfield:
					type = ValueCellTypes.Bitfield;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcCheckButton:
					type = ValueCellTypes.CheckButton;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcDisplay:
					type = ValueCellTypes.Display;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcLED:
					type = ValueCellTypes.LED;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcOnOffButton:
					type = ValueCellTypes.OnOffButton;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcPushButton:
					type = ValueCellTypes.PushButton;
					break;

				case CommonTypes.VariableArrayValueCellTypeConstants.vavcSlider:
					type = ValueCellTypes.Slider;
					break;
			}
			return type;
		}

		CommonTypes.VariableArrayCellTypeConstants ICellInternal.CellType
		{
			get
			{
				CommonTypes.VariableArrayCellTypeConstants type = CommonTypes.VariableArrayCellTypeConstants.vactAlphanumericInput;
				switch (this.CellType)
				{
					case ValueCellTypes.Alphanumeric:
						type = CommonTypes.VariableArrayCellTypeConstants.vactAlphanumericInput;
						break;

					case ValueCellTypes.Bitfield:
						type = CommonTypes.VariableArrayCellTypeConstants.vactBitfield;
						break;

					case ValueCellTypes.LED:
						type = CommonTypes.VariableArrayCellTypeConstants.vactLED;
						break;

					case ValueCellTypes.Bar:
						type = CommonTypes.VariableArrayCellTypeConstants.vactBar;
						break;

					case ValueCellTypes.Slider:
						type = CommonTypes.VariableArrayCellTypeConstants.vactSlider;
						break;

					case ValueCellTypes.CheckButton:
						type = CommonTypes.VariableArrayCellTypeConstants.vactCheckButton;
						break;

					case ValueCellTypes.PushButton:
						type = CommonTypes.VariableArrayCellTypeConstants.vactPushButton;
						break;

					case ValueCellTypes.OnOffButton:
						type = CommonTypes.VariableArrayCellTypeConstants.vactOnOffButton;
						break;

					// SelectionBox is reported to automation as alphanumeric input.
					case ValueCellTypes.SelectionBox:
						type = CommonTypes.VariableArrayCellTypeConstants.vactAlphanumericInput;
						break;

					case ValueCellTypes.Display:
						type = CommonTypes.VariableArrayCellTypeConstants.vactDisplay;
						break;
				}
				return type;
			}
		}

		public object ChangeCellType (ValueCellTypes type, bool optimizeColumn)
		{
			// The new cell gets the same array, row and column as this one.
			ValueColumnElement newCell = null;
			switch (type)
			{
				case ValueCellTypes.Alphanumeric:
					newCell = new AlphanumericValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.Bar:
					newCell = new BarValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.Bitfield:
					newCell = new BitfieldValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.CheckButton:
					newCell = new CheckButtonValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.Display:
					newCell = new DisplayValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.LED:
					newCell = new LedValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.OnOffButton:
					newCell = new OnOffButtonValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.PushButton:
					newCell = new PushButtonValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.SelectionBox:
					newCell = new SelectionBoxValueCell(this.VariableArray, this.Row, this.Column);
					break;
				case ValueCellTypes.Slider:
					newCell = new SliderValueCell(this.VariableArray, this.Row, this.Column);
					break;
				default:
					break;
			}

			// For an unhandled kind the row is left unchanged and null is returned.
			if (newCell != null)
			{
				// ReplaceCell swaps this cell for the new one in the row, so when the width is
				// fitted it measures the new content.
				this.Row.ReplaceCell(this, newCell);
				if (optimizeColumn)
					this.Column.OptimizeColumnWidth();
			}
			return newCell;
		}

		public int CompareTo (object obj)
		{
			// Numeric values sort in descending order, numeric cells come before text cells, text
			// is compared ordinally, and display names break ties. Example: values 5 and 3 give
			// -1, so the cell holding 5 comes first. An argument that is not a ValueColumnElement
			// gives 0.
			int result = 0;
			ValueColumnElement val = obj as ValueColumnElement;
			if (val != null)
			{
				if (((IValueAccessAsDouble)this.VariableManager).IsSupported)
				{
					if (((IValueAccessAsDouble)val.VariableManager).IsSupported)
					{
						double val1 = ((IValueAccessAsDouble)this.VariableManager).Value;
						double val2 = ((IValueAccessAsDouble)val.VariableManager).Value;
						if (val1 > val2)
							result = -1;
						else if (val1 < val2)
							result = 1;
					}
					else
						result = -1;
				}
				else
				{
					// When this variable has no numeric access, a numeric other cell puts this
					// cell after it (1); otherwise the two strings are compared ordinally in
					// ascending order.
					result = ((IValueAccessAsDouble)val.VariableManager).IsSupported ? 1 : string.CompareOrdinal(((IValueAccessAsString)this.VariableManager).Value, ((IValueAccessAsString)val.VariableManager).Value);
				}

				// Equal values fall back to the variables' display names, but only when both
				// managers exist.
				if (result == 0)
				{
					VariableManagerBase vm1 = this.VariableManager;
					VariableManagerBase vm2 = val.VariableManager;
					if (vm1 != null && vm2 != null)
						result = string.CompareOrdinal(vm1.DisplayName, vm2.DisplayName);
				}
			}			
			return result;
		}

		public override string GetDisplayName ()
		{
			return Properties.Resources.ValueCell;
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ValueColumnElementVersion", 2);
		}

		/// <summary>
		/// Hook for subclasses that is called before the row hears of the range state change; the
		/// base version does nothing.
		/// </summary>
		public virtual void RangeCheckStateChanged ()
		{
		}

		void IRangeCheckOwner.RangeCheckStateChanged ()
		{
			this.RangeCheckStateChanged();
			// The row receives the notification with this cell as sender, provided it implements
			// IValueChangeProviderInternal.
			this.OnRangeExceededInternal(this, EventArgs.Empty);
		}

		void IValueCellTypeAccess.ChangeCellType (ValueCellTypes type, bool optimizeColumn)
		{
			// The explicit interface form discards the new cell that the public method returns.
			this.ChangeCellType(type, optimizeColumn);
		}

		protected internal override ContextMenuStrip GetCellSpecificContextMenuSubLevel ()
		{
			// A value cell supplies no cell-specific context menu at either level.
			return null;
		}

		protected internal override ContextMenuStrip GetCellSpecificContextMenuTopLevel ()
		{
			return null;
		}

		protected internal override bool WantsKey (int key, Keys modifier)
		{
			// Every key is accepted, whatever the modifier.
			return true;
		}

		protected override void RefreshDisplay (object sender, EventArgs e)
		{
			// For a value cell, a display refresh only updates the state of the row's range
			// checker.
			this.RangeChecker.UpdateState();
		}
	}
}
