using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Display Value cells show the value of their variable. This value cannot be edited, and its content is updated in every update group in which the variable is loaded.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(Automation.IViDisplayCell))]
    [ClassInterface(ClassInterfaceType.None)]
    [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers")]
    [Serializable()]
    public class DisplayValueCell : ValueColumnElement, Automation.IViDisplayCell, Automation.Internal.IDisplayCellInternal
    {
        /// <summary>
        /// Marshals COM calls that arrive on other threads to the UI thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region AutomationProperties

        torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants Automation.IViDisplayCell.CellType
        {
            get
            {
                // Calls that arrive off the UI thread run this same getter again on the UI thread.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants> wrapper = delegate { return ((Automation.IViDisplayCell)this).CellType; };
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((Automation.Internal.ICellInternal)this).CellType;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        Automation.IViRangeCheck Automation.IViDisplayCell.RangeCheck
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<Automation.IViRangeCheck> wrapper = delegate { return ((Automation.IViDisplayCell)this).RangeCheck; };
                    return m_STAInvoker.Call(wrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((Automation.Internal.IDisplayCellInternal)this).RangeCheck;
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion

        private string displayString;

        #region constructor

        /// <summary>
        /// Initializes a new instance of a display value cell.
        /// </summary>
        /// <param name="owner">the owning multi variable array</param>
        /// <param name="owningRow">The owning row.</param>
        /// <param name="owningCol">the owning column</param>
        public DisplayValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            InitDisplayValueCell();
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="DisplayValueCell">display value cell</see> for serializing purposes.
        /// </summary>
        /// <param name="info">A SerializationInfo object that will be filled with information about this object. May not be NULL.</param>
        /// <param name="context">A StreamingContext instance (normally passed by the runtime system).</param>
        protected DisplayValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns the cell's type.
        /// </summary>
        public override ValueCellTypes CellType
        {
            get { return ValueCellTypes.Display; }
        }

        /// <summary>
        /// Returns the preferred height of the value cell's content.
        /// </summary>
        public override int PreferredHeight
        {
            get { return base.VariableArray.FontProvider.NumericOutputFont.Height; }
        }

        /// <summary>
        /// Returns the preferred width of the value cell's content.
        /// </summary>
        public override int PreferredWidth
        {
            get
            {
                using (Graphics g = VariableArray.CreateGraphics())
                {
                    Size proposedSize = new Size(int.MaxValue, int.MaxValue);
                    // Width is measured with the input font with no size limit, while DrawEnabled
                    // draws with the output font. The two widths can differ.
                    Size size = TextRenderer.MeasureText(g, displayString, VariableArray.FontProvider.NumericInputFont, proposedSize, FormatFlags);

                    return size.Width;
                }
            }
        }

        Automation.IViRangeCheck Automation.Internal.IDisplayCellInternal.RangeCheck
        {
            get
            {
                return RangeChecker;
            }
        }

        #endregion

        private static TextFormatFlags FormatFlags
        {
            get
            {
                return TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | 
                    TextFormatFlags.Top | TextFormatFlags.VerticalCenter |
                    TextFormatFlags.PreserveGraphicsClipping;
            }
        }

        /// <summary>
        /// custom paint method only for value cell contents
        /// </summary>
        /// <param name="e"> A <see cref="PaintEventArgs">PaintEventArgs</see> that  contains information about the paint event.</param>
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);

            Rectangle bounds = VariableArray.RemoveScrollOffset(Bounds);
            // Skips drawing when the cell lies outside the area being repainted or has no size
            // after the scroll offset is removed.
            if (!e.ClipRectangle.IntersectsWith(bounds) || bounds.Height <= 0 || bounds.Width <= 0)
                return;

            TextRenderer.DrawText(e.Graphics, displayString, VariableArray.FontProvider.NumericOutputFont, bounds,
                this.Row.ForegroundColor, FormatFlags);

        }

        /// <summary>
        /// Returns the name of the value cells type, readable for user interface.
        /// </summary>
        /// <returns>
        /// A readable, localized name of the type of this row.
        /// </returns>
        public override string GetDisplayName()
        {
            return Properties.Resources.Display;
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo">SerializationInfo</see> object with the data needed to serialize the instance on which this method is called.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo">SerializationInfo</see> object to populate with data. May not be null.</param>
        /// <param name="context">This parameter is unused.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("DisplayValueCellVersion", 1);
        }

        /// <summary>
        /// Called when object has been deserialized. This method restores the events of <see cref="DisplayValueCell">DisplayValueCell</see>s.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public override void OnDeserialization(Object sender)
        {
            // Event subscriptions are not serialized, so they are set up again here after the base
            // has restored its state.
            base.OnDeserialization(sender);
            InitDisplayValueCell();
        }

        /// <summary>
        /// Event Handler called if the VariableManager's DisplayString is changed.
        /// </summary>
        /// <param name="newString">The new display string.</param>
        protected void DisplayStringChanged(string newString)
        {
            displayString = newString;
            this.Invalidate();
        }

        /// <summary>
        /// Releases all resources used by DisplayValueCell. If <paramref name="disposing"/> equals true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed. If <paramref name="disposing"/> equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">true, if user's code called Dispose; otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            // These unsubscriptions mirror InitDisplayValueCell, so the VariableManager no longer
            // keeps the cell alive or calls it after disposal.
            this.VariableManager.DisplayStringChanged -= DisplayStringChanged;
            UnregisterDisplayformatEvents();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Event handler for TextvariablePropertyChanged events. This signal indicates e.g. the switch between
        /// source value and converted value, or the switch between the display formats.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Additional event args.</param>
        protected override void RefreshDisplay(System.Object sender, System.EventArgs e)
        {
            base.RefreshDisplay(sender, e);
            Invalidate();
        }

        /// <summary>
        /// Called from the normal constructor and again after deserialization. The serialization
        /// constructor does not call it, so the handlers are attached once.
        /// </summary>
        private void InitDisplayValueCell()
        {
            this.VariableManager.DisplayStringChanged += DisplayStringChanged;
            // Starts from the current value, because the event fires only on later changes.
            displayString = ((IValueAccessAsString)this.VariableManager).Value;
            RegisterDisplayformatEvents();
        }

        private void OnDisplayFormatChanged(DisplayFormatMode newMode)
        {
            OnPropertyChanged("CurrentDisplayFormat");
        }

        /// <summary>
        /// Only one format's events are handled at a time. Switching modes moves the handler from
        /// the old format to the new one, so changes are not reported twice.
        /// </summary>
        private void OnValueConversionModeChanged(ValueConversionMode newMode)
        {
            if (this.VariableManager != null)
            {
                if (newMode == ValueConversionMode.Source)
                {
                    IDisplayFormatEvents events = this.VariableManager.ConvertedDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged -= OnDisplayFormatChanged;
                    }
                    events = this.VariableManager.SourceDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged += OnDisplayFormatChanged;
                    }
                }
                else if (newMode == ValueConversionMode.Converted)
                {
                    IDisplayFormatEvents events = this.VariableManager.SourceDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged -= OnDisplayFormatChanged;
                    }
                    events = this.VariableManager.ConvertedDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged += OnDisplayFormatChanged;
                    }
                }
            }
            // Raised even when VariableManager is null or the mode is neither of the two handled.
            OnPropertyChanged("CurrentDisplayFormat");
        }

        private void RegisterDisplayformatEvents()
        {
            if (this.VariableManager != null)
            {
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    IDisplayFormatEvents events = this.VariableManager.SourceDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged += OnDisplayFormatChanged;
                    }
                }
                else
                {
                    IDisplayFormatEvents events = this.VariableManager.ConvertedDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged += OnDisplayFormatChanged;
                    }
                }
                this.VariableManager.ValueConversionModeChanged += OnValueConversionModeChanged;
            }
        }

        /// <summary>
        /// The format is chosen from the current mode. This matches RegisterDisplayformatEvents
        /// only while OnValueConversionModeChanged has kept the subscription in step with the mode.
        /// </summary>
        private void UnregisterDisplayformatEvents()
        {
            if (this.VariableManager != null)
            {
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    IDisplayFormatEvents events = this.VariableManager.SourceDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged -= OnDisplayFormatChanged;
                    }
                }
                else
                {
                    IDisplayFormatEvents events = this.VariableManager.ConvertedDisplayFormat as IDisplayFormatEvents;
                    if (events != null)
                    {
                        events.DisplayFormatChanged -= OnDisplayFormatChanged;
                    }
                }
                this.VariableManager.ValueConversionModeChanged -= OnValueConversionModeChanged;
            }
        }
    }
}
