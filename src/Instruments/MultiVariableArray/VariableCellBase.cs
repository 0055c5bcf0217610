/*
 * Base for grid cells bound to the variable manager of their VariableRow. Both construction and
 * OnDeserialization subscribe RefreshDisplay to the manager's VariableChanged event, and Dispose
 * removes that subscription. The protected change handlers call RefreshDisplay only while the
 * owning array is enabled. The internal value-change methods forward to the row when it implements
 * IValueChangeProviderInternal.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using torneTec.Common.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.DragAndDrop;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	[Serializable]
	public abstract class VariableCellBase : GridCell
	{
		protected VariableCellBase (MultiVarArray owner, Row owningRow, ColumnBase owningCol)
			: base (owner, owningRow, owningCol)
		{
			this.InitVariableCellBase();
		}

		/// <summary>
		/// Makes no subscription; OnDeserialization adds it after the object graph has been
		/// deserialized.
		/// </summary>
		protected VariableCellBase (SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		[Browsable(false)]
		public VariableManagerBase VariableManager
		{
			get
			{
				// Requires the row to be a VariableRow, and every member here that touches the
				// manager goes through this cast.
				return ((VariableRow)this.Row).VariableManager;
			}
		}

		protected RangeCheckObject VariableManagerRangeCheck
		{
			get
			{
				// Null when the row has no manager, in which case ValueColumnElement's
				// constructors fall back to the row's checker or a new one.
				return this.VariableManager?.RangeChecker;
			}
		}

		public override void FillDataObject (ref torneTec.Visualization.DragAndDrop.IClipboardDataContainer cdo)
		{
			// The base data goes in first, and then the manager, if there is one, adds its own
			// drag data.
			base.FillDataObject(ref cdo);
			((ISupportsDragObjects)this.VariableManager)?.FillDataObject(ref cdo);
		}

		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("VariableCellBaseVersion", 1);
		}

		public override void OnDeserialization (object sender)
		{
			base.OnDeserialization(sender);
			// Restores the event subscription that the serialization constructor leaves out.
			this.InitVariableCellBase();
		}

		/// <summary>
		/// This and the next three methods relay to the row only when it implements
		/// IValueChangeProviderInternal; otherwise the call has no effect.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062")]
		internal virtual void OnEndValueChangeInternal (object sender, EventArgs e)
		{
			(this.Row as IValueChangeProviderInternal)?.OnEndValueChangeInternal(sender, e);
		}

		[SuppressMessage("Microsoft.Design", "CA1062")]
		internal virtual void OnRangeExceededInternal (object sender, EventArgs e)
		{
			(this.Row as IValueChangeProviderInternal)?.OnRangeExceededInternal(sender, e);
		}

		[SuppressMessage("Microsoft.Design", "CA1062")]
		internal virtual void OnStartValueChangeInternal (object sender, EventArgs e)
		{
			(this.Row as IValueChangeProviderInternal)?.OnStartValueChangeInternal(sender, e);
		}

		[SuppressMessage("Microsoft.Design", "CA1062")]
		internal virtual void OnValueChangeInternal (object sender, EventArgs e)
		{
			(this.Row as IValueChangeProviderInternal)?.OnValueChangeInternal(sender, e);
		}

		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Not a real event.")]
		internal void RefreshDisplayInternal ()
		{
			// Lets internal callers trigger the protected refresh, with this cell as the sender.
			this.RefreshDisplay(this, EventArgs.Empty);
		}

		protected void DisplayFormatChanged (DisplayFormatMode newMode)
		{
			// The refresh is skipped while the array is disabled, as in each handler below.
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(this, EventArgs.Empty);
		}

		protected override void Dispose (bool disposing)
		{
			// Removes the handler added by InitVariableCellBase, so a disposed cell no longer
			// refreshes when the variable changes.
			this.VariableManager.VariableChanged -= new EventHandler(this.RefreshDisplay);
			base.Dispose(disposing);
		}

		protected virtual void PageChanged (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		protected virtual void PageDisplayModeChanged (PageDisplayMode mode)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(this, EventArgs.Empty);
		}

		protected virtual void ReadOnlyStateChanged (bool readOnly)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(this, EventArgs.Empty);
		}

		protected virtual void RefValueChanged (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		protected abstract void RefreshDisplay (object sender, EventArgs e);

		protected virtual void StateChanged (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		internal override void ToggleBits ()
		{
			VariableManagerBase variable = this.VariableManager;
			// The dialog opens only for a concrete VariableManager that is not read-only; other
			// managers and read-only variables leave the call without effect.
			if ((variable is VariableManager) && (!variable.ReadOnly))
				this.VariableManager.ShowToggleBitsDialog (string.Empty);
		}

		protected virtual void ToggleDelayedAdjustment (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		protected virtual void ValueChanged (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		protected virtual void ValueConversionModeChanged (ValueConversionMode mode)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(this, EventArgs.Empty);
		}

		protected virtual void VariableChanged (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		protected virtual void VariableChanging (object sender, EventArgs e)
		{
			if (this.VariableArray.Enabled)
				this.RefreshDisplay(sender, e);
		}

		private void InitVariableCellBase ()
		{
			// Each call adds another handler, so it must run exactly once per cell: from the
			// normal constructor or from OnDeserialization.
			this.VariableManager.VariableChanged += new EventHandler(this.RefreshDisplay);
		}
	}
}
