using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Automation;
using System.Runtime.InteropServices;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Represents a cell of type 'PushButton'.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViPushButtonCell))]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable]
    public class PushButtonValueCell : ButtonValueCell, IViPushButtonCell, IPushButtonCellInternal
    {
        /// <summary>
        /// Represent default value
        /// </summary>
        private const double DefaultValue = 0;

        /// <summary> 
        /// STA invoker used for explicit event thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region IViPushButtonCell Members

        #region Implementation of IViPushButtonCell
        /// <summary>
        /// Gets/sets the cell type.
        /// </summary>
        /// <value>celltype</value>
        torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants IViPushButtonCell.CellType
        {
            get
            {
                // COM calls that arrive on a different thread are marshalled to the STA thread by
                // calling this same property there, which then takes the direct path below.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants> callback = () => ((IViPushButtonCell)this).CellType;
                    return m_STAInvoker.Call(callback);
                }

                // The flag marks the access as coming from automation for as long as the using
                // block lasts.
                using (new AutomationFlag(true))
                {
                    // A cell that is no longer valid reports a COMException to the COM client
                    // rather than returning stale data.
                    if (IsValid)
                        return ((ICellInternal)this).CellType;

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Specifies how to display the value of the cell.
        /// </summary>
        /// <value>display value</value>
        bool IViPushButtonCell.DisplayValue
        {
            get
            {
                // Same marshalling pattern as CellType: a call from another thread is forwarded to
                // the STA thread and re-enters this getter.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> callback = () => ((IViPushButtonCell)this).DisplayValue;
                    return m_STAInvoker.Call(callback);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IButtonCellBaseInternal)this).DisplayValue;

                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                // The setter is forwarded to the STA thread with the value, and the return skips
                // the direct path on the calling thread.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> applyer = delegate(bool newValue)
                    { ((IViPushButtonCell)this).DisplayValue = newValue; };
                    m_STAInvoker.Call(applyer, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IButtonCellBaseInternal)this).DisplayValue = value;

                    else
                        throw new COMException("Object is invalid."); 
                }
            }
        }

        /// <summary>
        /// Gets the display name of the cell.
        /// </summary>
        /// <value>text</value>
        string IViPushButtonCell.Text
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> callback = () => ((IViPushButtonCell)this).Text;
                    return m_STAInvoker.Call(callback);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IButtonCellBaseInternal)this).Text;

                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<string> applyer = delegate(string newValue)
                    { ((IViPushButtonCell)this).Text = newValue; };
                    m_STAInvoker.Call(applyer, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IButtonCellBaseInternal)this).Text = value;

                    else
                        throw new COMException("Object is invalid."); 
                }
            }
        }

        /// <summary>
        /// Specifies the converted value.
        /// </summary>
        /// <value>value converted</value>
        double IViPushButtonCell.ValueConverted
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> callback = () => ((IViPushButtonCell)this).ValueConverted;
                    return m_STAInvoker.Call(callback);
                }

                // Reads the converted half of the pair whatever conversion mode is active.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IPushButtonCellInternal)this).ValueConverted;

                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> applyer = delegate(double newValue)
                    { ((IViPushButtonCell)this).ValueConverted = newValue; };
                    m_STAInvoker.Call(applyer, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IPushButtonCellInternal)this).ValueConverted = value;

                    else
                        throw new COMException("Object is invalid."); 
                }
            }
        }

        /// <summary>
        /// Specifies the source value.
        /// </summary>
        /// <value>value source</value>
        double IViPushButtonCell.ValueSource
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> callback = () => ((IViPushButtonCell)this).ValueSource;
                    return m_STAInvoker.Call(callback);
                }

                // Reads the raw source half of the pair whatever conversion mode is active.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((IPushButtonCellInternal)this).ValueSource;

                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> applyer = delegate(double newValue)
                    { ((IViPushButtonCell)this).ValueSource = newValue; };
                    m_STAInvoker.Call(applyer, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                        ((IPushButtonCellInternal)this).ValueSource = value;

                    else
                        throw new COMException("Object is invalid."); 
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Initializes a new instance of the 'PushButton value' cell.
        /// </summary>
        public PushButtonValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            // A new cell starts with both source and converted value at 0.
            Value = new SourceConvertedValuePair2(DefaultValue, DefaultValue, true);//in cell value value converted
            ButtonText = "Push"; //in instrument -> 'Name' without extenstion '.PushButton'
            InitPushButtonValueCell();
        }

        /// <summary>
        /// Initializes a new instance of the class from serialized data.
        /// </summary>
        /// <param name="info">
        /// The 'SerializationInfo' that holds the serialized object data.
        /// </param>
        /// <param name="context">
        /// The 'StreamingContext' that contains contextual information about the source or destination.
        /// </param>
        protected PushButtonValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The version number decides which keys exist: version 1 stored a single "Value"
            // double, version 2 stored separate "ValueSource" and "ValueConverted" doubles,
            // version 3 stores the whole pair object under "Value".
            var version = info.GetInt32("PushButtonValueCellVersion");

            switch (version)
            {
                // Version 1 kept only one number, so it is used for both source and converted
                // value; the two trailing flags mark both halves as in use.
                case 1:
                    Value = new SourceConvertedValuePair2(info.GetDouble("Value"), //corrupted value which is value converted
                                                         info.GetDouble("Value"), //use same value for source which will overwritten again with currentvalue later
                                                         true, //source used
                                                         true //value coverted used
                                                         );
                    break;
                case 2:
                    // Version 2 keeps source and converted values apart, so each half is restored
                    // from its own key.
                    Value = new SourceConvertedValuePair2(info.GetDouble("ValueSource"), info.GetDouble("ValueConverted"), true);
                    break;
                case 3:
                    // Version 3 reads back the pair object exactly as GetObjectData wrote it.
                    Value = info.GetValue<SourceConvertedValuePair2>("Value");
                    break;
                // An unknown version leaves Value unset here, so the event hookup in
                // OnDeserialization runs against whatever the property holds at that point.
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the 'PushButton' cell type value.
        /// </summary>
        /// <returns>CellType</returns>
        public override ValueCellTypes CellType
        {
            get
            {
                return ValueCellTypes.PushButton;
            }
        }
        /// <summary>
        /// Gets/sets the converted cell value.
        /// </summary>
        /// <value>value</value>
        [SortOrder(-1)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_PUSHBUTTON_VALUE"), VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_PUSHBUTTON_VALUE")]
        [Visualization.HelpID(0x1E004018)]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [OwnerDrawCell(typeof(NumericButtonCell))]
        public SourceConvertedValuePair2 Value { get; }

        /// <summary>
        /// Specifies the converted value.
        /// </summary>
        /// <value>value converted</value>
        double IPushButtonCellInternal.ValueConverted
        {
            get
            {
                // Writing through these accessors raises the pair's change events, which lead to
                // ValueChanged.
                return Value.ConvertedValue;
            }
            set
            {
                Value.ConvertedValue = value;
            }
        }

        /// <summary>
        /// Specifies the source value.
        /// </summary>
        /// <value>value source</value>
        double IPushButtonCellInternal.ValueSource
        {
            get
            {
                return Value.SourceValue;
            }
            set
            {
                Value.SourceValue = value;
            }
        }

        protected double CurrentValue
        {
            get
            {
                // The variable manager's conversion mode decides which half of the pair is live:
                // source mode uses the raw value, and every other mode uses the converted value.
                if (VariableManager.ValueConversionMode != ValueConversionMode.Source)
                    return Value.ConvertedValue;
                else
                    return Value.SourceValue;
            }
            set
            {
                if (VariableManager.ValueConversionMode == ValueConversionMode.Source)
                    Value.SourceValue = value;
                else
                    Value.ConvertedValue = value;
            }
        }

        ///<summary>
        /// Gets the default local display name of this cell. This name is used to show the name inside the GUI.
        ///</summary>
        ///<returns>the local name</returns>
        public override string GetDisplayName()
        {
            return Properties.Resources.PushButton;
        }

        /// <summary>
        /// Populates the 'SerializationInfo' object with the data that is needed to 
        /// serialize the 'PushButtonValueCell'.
        /// </summary>
        /// <param name="info">
        /// The 'SerializationInfo' that holds the serialized object data.
        /// </param>
        /// <param name="context">
        /// The 'StreamingContext' that contains the contextual information about the source or destination.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Raising this number requires a matching case in the deserialization constructor, or
            // files saved with the new format cannot be read back.
            const int CurrentVersion = 3;
            info.AddValue("PushButtonValueCellVersion", CurrentVersion);

            //Added in version 3
            info.AddValue("Value", Value);
        }

        /// <summary>
        /// Event handlers on Value are not serialized, so they are attached again here once the
        /// whole object graph has been rebuilt.
        /// </summary>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Attaching the handlers here rather than in the serialization constructor means they
            // are only bound after the base class has finished its own deserialization.
            InitPushButtonValueCell();
        }

        ///<summary>
        /// Returns the localized class name of this cell.
        ///</summary>
        ///<returns>the class name</returns>
        public override string ToString()
        {
            return Properties.Resources.VARIABLEARRAY_CLASSNAME_PUSHBUTTONCELL;
        }

        /// <summary>
        /// Handles the action that is triggered if the 'PushButton' of this cell is pressed inside 'Automation'.
        /// </summary>
        internal override void PressButton()
        {
            // Invoke write up value methode to actualize value
            WriteUpValue();
        }


        /// <summary>
        /// Refresh text and bitmap of cell
        /// </summary>
        protected override void RefreshDisplay(object sender, EventArgs e)
        {
            base.RefreshDisplay(sender, e);       
            // Invariant culture keeps the shown number's format the same whatever the user's
            // regional settings are.
            ValueText = CurrentValue.ToStringOverride(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes up the value.
        /// </summary>
        protected override void WriteUpValue()
        {
            // Presses while the cell is not writable (state other than Normal) never touch the
            // connected signal.
            if (VisualizationState == VisualizationState.Normal)
            {
                // if connected to a valid variable
                // and value is different between variable and shown value
                if ((VariableManager?.Value != null) && (!VariableManager.Value.Equals(CurrentValue)))
                {
                    // The signal is updated before the base write and the change event, so
                    // handlers that run afterwards see the new value.
                    VariableManager.Value = CurrentValue;
                    base.WriteUpValue();
                    OnValueChangeInternal(this, EventArgs.Empty);
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Shared by both construction paths; calling it twice on the same Value would subscribe
        /// every handler twice.
        /// </summary>
        private void InitPushButtonValueCell()
        {
            Value.PropertyChanged += (_, _) => OnPropertyChanged(nameof(Value));
            Value.ConvertedValueChanged += ValueChanged;
            Value.SourceValueChanged += ValueChanged;
            // The pair receives the cell's variable manager, so it must already be available when
            // this runs.
            Value.VariableManager = VariableManager;
            // Refreshing right away makes the cell's text match the stored value before any change
            // event fires.
            RefreshDisplay(this, EventArgs.Empty);
        }

        private void ValueChanged(double value)
        {
            // When the cell does not display its value, a change neither redraws it nor marks the
            // document modified.
            if (DisplayValue)
            {
                RefreshDisplay(this, EventArgs.Empty);
                //Set document modified
                VariableArray.SetModified();
            }
        }
        #endregion
    }
}
