/*
 * A grid cell that acts as a push-and-hold button: pressing Enter (WriteDownValue) writes the on
 * value to the bound variable, and releasing it (WriteUpValue) writes the off value. Each value is
 * a pair holding a source half and a converted half, and the variable manager's conversion mode
 * picks which half is written and shown. COM callers reach the cell through explicit
 * IViOnOffButtonCell members; each one moves itself onto the STA thread through m_STAInvoker,
 * checks IsValid and then hands off to an internal interface. Serialization writes version 3,
 * while the serialization constructor also reads versions 1 and 2. Event wiring is done by
 * InitOnOffButtonValueCell, called from the normal constructor and, for restored cells, from
 * OnDeserialization.
 */
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.PropertyGrid;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ValueConversionMode = torneTec.Common.Automation.ValueConversionMode;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// A virtual button to turn on and off a variable in the real time application. Normally the
    /// user can use this button to pass single parameters to the real time application while it is
    /// running.
    /// The button is implemented in accordance to the technique "push and hold". This means that the
    /// 'on'-value is written while the button is pressed (hold down).
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViOnOffButtonCell))]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable]
    public class OnOffButtonValueCell : ButtonValueCell, IViOnOffButtonCell, IOnOffButtonCellInternal, ITwoStateButtonInternal
    {
        #region const

        /// <summary>
        /// Both halves of a new cell's pairs start from these, so a fresh button writes 1 while
        /// held and 0 when released, in either conversion mode.
        /// </summary>
        private const double DefaultOffValue = 0;
        private const double DefaultOnValue = 1;
        #endregion

        #region ctor
        /// <summary>Default constructor.</summary>
        /// <param name="owner">The parent object.</param>
        /// <param name="owningRow">The row in which the cell lies.</param>
        /// <param name="owningCol">The column in which the cell lies.</param>
        public OnOffButtonValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            // Source and converted halves start equal and are marked as physical source values.
            // The pairs must exist before InitOnOffButtonValueCell runs, because it subscribes to
            // their events.
            this.OnValue = new SourceConvertedValuePair2(DefaultOnValue, DefaultOnValue, sourceValueIsPhysical: true);
            this.OffValue = new SourceConvertedValuePair2(DefaultOffValue, DefaultOffValue, sourceValueIsPhysical: true);
            this.ButtonText = "OnOff";

            // Subscribes to the pairs' change events, passes the cell's variable manager to both
            // pairs and sets the first ValueText.
            this.InitOnOffButtonValueCell();
            // Also set in the serialization constructor, so restored cells match new ones in this
            // setting.
            this.ForceWriteValueAfterMouseUp = true;
        }

        /// <summary>Constructor for serialization.</summary>
        public OnOffButtonValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The version tag chooses the stored layout. GetObjectData writes 3, and an unknown
            // version matches no case and assigns neither pair.
            switch (info.GetInt32("OnOffButtonValueCellVersion"))
            {
                // Version 1 stored one double per value. That double fills both the source and
                // converted halves, and the pair is flagged as legacy.
                case 1:
                    this.OnValue = new SourceConvertedValuePair2(
                            info.GetDouble("OnValue"),
                            info.GetDouble("OnValue"),
                            sourceValueIsPhysical: true,
                            isLegacyValue: true);
                    this.OffValue = new SourceConvertedValuePair2(
                            info.GetDouble("OffValue"),
                            info.GetDouble("OffValue"),
                            sourceValueIsPhysical: true,
                            isLegacyValue: true);
                    break;
                // Version 2 stored the source and converted doubles under four separate keys.
                case 2:
                    this.OnValue = new SourceConvertedValuePair2(
                            info.GetDouble("OnValueSource"),
                            info.GetDouble("OnValueConverted"),
                            sourceValueIsPhysical: true);
                    this.OffValue = new SourceConvertedValuePair2(
                            info.GetDouble("OffValueSource"),
                            info.GetDouble("OffValueConverted"),
                            sourceValueIsPhysical: true);
                    break;
                // Version 3 stores whole pair objects under the same keys that GetObjectData
                // writes.
                case 3:
                    this.OnValue = info.GetValue<SourceConvertedValuePair2>("OnValue");
                    this.OffValue = info.GetValue<SourceConvertedValuePair2>("OffValue");
                    break;
                default:
                    break;
            }

            // Event wiring is not done here. OnDeserialization does it once the object graph has
            // been restored.
            this.ForceWriteValueAfterMouseUp = true;
        }


        #endregion

        #region ICell Member

        /// <summary>
        /// Read Only. The cell type of the cell.
        /// </summary>
        public override ValueCellTypes CellType
        {
            get
            {
                return ValueCellTypes.OnOffButton;
            }
        }

        #endregion

        #region IViOnOffButton

        /// <summary>
        /// Every COM member below follows this pattern. Off the STA thread it builds a delegate to
        /// this same accessor by name and runs it through m_STAInvoker. On the right thread it
        /// opens an AutomationFlag scope, checks IsValid and forwards to the internal interface.
        /// </summary>
        VariableArrayCellTypeConstants IViOnOffButtonCell.CellType
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The name string must equal the explicit accessor's full name, meaning the
                    // interface's full name plus the accessor. If the interface or its namespace
                    // is renamed, CreateDelegate fails at run time.
                    STAInvoker.STACallWrapper<VariableArrayCellTypeConstants> staDelegate =
                        (STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_CellType");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                // The using block disposes the flag whether the call returns or throws.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((ICellInternal)this).CellType;

                    }

                    // Reached only when IsValid is false, so automation callers get a COM error
                    // instead of a value.
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        /// <summary>
        /// Maps to IButtonCellBaseInternal.DisplayValue. When this is false, ValueChanged neither
        /// refreshes the text nor marks the array modified.
        /// </summary>
        bool IViOnOffButtonCell.DisplayValue
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> staDelegate =
                        (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<bool>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_DisplayValue");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((IButtonCellBaseInternal)this).DisplayValue;

                    }
                    throw (new COMException("Object is invalid."));
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> staDelegate =
                        (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<bool>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.set_DisplayValue");

                    // The new value goes to the delegate as its argument. The return keeps the
                    // body from running a second time on the calling thread.
                    this.m_STAInvoker.Call(staDelegate, value);

                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IButtonCellBaseInternal)this).DisplayValue = value;

                        return;
                    }
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        /// <summary>
        /// Reads or writes only the converted half of the off pair, whatever the current conversion
        /// mode.
        /// </summary>
        double IViOnOffButtonCell.OffValueConverted
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> staDelegate =
                        (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_OffValueConverted");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((ITwoStateButtonInternal)this).OffValueConverted;

                    }
                    throw (new COMException("Object is invalid."));
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> staDelegate =
                        (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.set_OffValueConverted");

                    this.m_STAInvoker.Call(staDelegate, value);

                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((ITwoStateButtonInternal)this).OffValueConverted = value;

                        return;
                    }
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        /// <summary>
        /// Reads or writes only the source half of the off pair, whatever the current conversion
        /// mode.
        /// </summary>
        double IViOnOffButtonCell.OffValueSource
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> staDelegate =
                        (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_OffValueSource");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((ITwoStateButtonInternal)this).OffValueSource;

                    }
                    throw (new COMException("Object is invalid."));
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> staDelegate =
                        (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.set_OffValueSource");

                    this.m_STAInvoker.Call(staDelegate, value);

                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((ITwoStateButtonInternal)this).OffValueSource = value;

                        return;
                    }
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        /// <summary>
        /// Reads or writes only the converted half of the on pair. The source half is left as it
        /// is.
        /// </summary>
        double IViOnOffButtonCell.OnValueConverted
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> staDelegate =
                        (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_OnValueConverted");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((ITwoStateButtonInternal)this).OnValueConverted;

                    }
                    throw (new COMException("Object is invalid."));
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> staDelegate =
                        (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.set_OnValueConverted");

                    this.m_STAInvoker.Call(staDelegate, value);

                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((ITwoStateButtonInternal)this).OnValueConverted = value;

                        return;
                    }
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        /// <summary>
        /// Reads or writes only the source half of the on pair. The converted half is left as it
        /// is.
        /// </summary>
        double IViOnOffButtonCell.OnValueSource
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> staDelegate =
                        (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_OnValueSource");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((ITwoStateButtonInternal)this).OnValueSource;

                    }
                    throw (new COMException("Object is invalid."));
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> staDelegate =
                        (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<double>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.set_OnValueSource");

                    this.m_STAInvoker.Call(staDelegate, value);

                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((ITwoStateButtonInternal)this).OnValueSource = value;

                        return;
                    }
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        /// <summary>
        /// Maps to IButtonCellBaseInternal.Text, the button caption, not the ValueText that shows
        /// the on and off values.
        /// </summary>
        string IViOnOffButtonCell.Text
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> staDelegate =
                        (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapper<string>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.get_Text");

                    return this.m_STAInvoker.Call(staDelegate);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {

                        return ((IButtonCellBaseInternal)this).Text;

                    }
                    throw (new COMException("Object is invalid."));
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<string> staDelegate =
                        (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(
                            typeof(STAInvoker.STACallWrapperVoid<string>),
                            this,
                            "torneTec.Visualization.Automation.IViOnOffButtonCell.set_Text");

                    this.m_STAInvoker.Call(staDelegate, value);

                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IButtonCellBaseInternal)this).Text = value;

                        return;
                    }
                    throw (new COMException("Object is invalid."));
                }
            }
        }

        #endregion

        #region Own Properties

        /// <summary>The off value of the onOffButton used for automation.</summary>
        [SortOrder(-2)]
        [VariableArrayDisplayName(nameof(Properties.Resources.VARIABLEARRAY_DISPLAYNAME_ONOFFBUTTON_OFFVALUE))]
        [VariableArrayDescription(nameof(Properties.Resources.VARIABLEARRAY_DESCRIPTION_ONOFFBUTTON_OFFVALUE))]
        [HelpIDAttribute(503332887)]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [OwnerDrawCell(typeof(NumericButtonCell))]
#pragma warning disable CA1003, CA1006
        public SourceConvertedValuePair2 OffValue { get; }

#pragma warning restore CA1003, CA1006

        /// <summary>The on value of the onOffButton used for automation.</summary>
        [SortOrder(-1)]
        [VariableArrayDisplayName(nameof(Properties.Resources.VARIABLEARRAY_DISPLAYNAME_ONOFFBUTTON_ONVALUE))]
        [VariableArrayDescription(nameof(Properties.Resources.VARIABLEARRAY_DESCRIPTION_ONOFFBUTTON_ONVALUE))]
        [HelpIDAttribute(503332886)]
        [EditControlCell(typeof(NumericCellButtonControl))]
        [OwnerDrawCell(typeof(NumericButtonCell))]
#pragma warning disable CA1003, CA1006
        public SourceConvertedValuePair2 OnValue { get; }
#pragma warning restore CA1003, CA1006

        /// <summary>
        /// These internal accessors address one half of a pair directly, unlike CurrentOffValue and
        /// CurrentOnValue, which follow the conversion mode.
        /// </summary>
        double ITwoStateButtonInternal.OffValueConverted { get => this.OffValue.ConvertedValue; set => this.OffValue.ConvertedValue = value; }

        double ITwoStateButtonInternal.OffValueSource { get => this.OffValue.SourceValue; set => this.OffValue.SourceValue = value; }

        double ITwoStateButtonInternal.OnValueConverted { get => this.OnValue.ConvertedValue; set => this.OnValue.ConvertedValue = value; }

        double ITwoStateButtonInternal.OnValueSource { get => this.OnValue.SourceValue; set => this.OnValue.SourceValue = value; }

        /// <summary>
        /// Source mode uses SourceValue, and any other mode uses ConvertedValue. Example: an off
        /// pair with source 5 and converted 0.5 gives 5 in Source mode and 0.5 otherwise.
        /// VariableManager must be set, since it is read without a null check.
        /// </summary>
        protected double CurrentOffValue
        {
            get
            {
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    return this.OffValue.SourceValue;
                }

                return this.OffValue.ConvertedValue;
            }

            // Writes only the half that belongs to the current mode, so the other half keeps its
            // old value.
            set
            {
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    this.OffValue.SourceValue = value;
                }
                else
                {
                    this.OffValue.ConvertedValue = value;
                }
            }
        }

        /// <summary>
        /// Same mode rule as CurrentOffValue, applied to the on pair. This is the value
        /// WriteDownValue sends to the variable.
        /// </summary>
        protected double CurrentOnValue
        {
            get
            {
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    return this.OnValue.SourceValue;
                }

                return this.OnValue.ConvertedValue;
            }

            // Writes only the half for the current mode. For example, in Source mode a new value
            // changes SourceValue and leaves ConvertedValue as it was.
            set
            {
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    this.OnValue.SourceValue = value;
                }
                else
                {
                    this.OnValue.ConvertedValue = value;
                }
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Gets the current displayName of the cell.
        /// </summary>
        /// <returns>The current displayName of the cell.</returns>
        public override string GetDisplayName()
        {
            return Properties.Resources.OnOffButton;
        }

        /// <summary>
        /// Internal method for serialization.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base class writes its data first, and this class adds its own keys after it.
            base.GetObjectData(info, context);

            // The version must stay 3 to match the case that reads whole pair objects in the
            // serialization constructor.
            info.AddValue("OnOffButtonValueCellVersion", 3);
            // The pairs are stored as objects and read back with GetValue under the same keys.
            info.AddValue("OnValue", this.OnValue);
            info.AddValue("OffValue", this.OffValue);
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // The serialization constructor does not wire events, so restored pairs only get their
            // handlers and variable manager here.
            this.InitOnOffButtonValueCell();
        }

        /// <summary>
        /// Event for internal use.
        /// </summary>
        public override void OnLostFocus()
        {
            base.OnLostFocus();
            // Clearing the flag means an Enter release that follows a focus loss writes no off
            // value unless a key down has been seen since.
            this.keyPressed = false;
        }

        /// <summary>
        /// Returns the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        public override string ToString()
        {
            return Properties.Resources.VARIABLEARRAY_CLASSNAME_ONOFFBUTTONCELL;
        }
        #endregion

        #region Helper methods

        protected internal override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only Enter writes the on value. Any other key only sets keyPressed.
            if (e.KeyCode == Keys.Enter)
            {
                this.WriteDownValue();
            }

            // This is set for any key, not just Enter, and stays true until a key up or a focus
            // loss.
            this.keyPressed = true;
        }

        protected internal override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // An Enter release writes the off value only if a key down has been seen since the
            // last reset.
            if (e.KeyCode == Keys.Enter && this.keyPressed)
            {
                this.WriteUpValue();
            }

            // Any key release resets the flag, so each key down allows at most one off write.
            this.keyPressed = false;
        }
        protected override void RefreshDisplay(object sender, EventArgs e)
        {
            base.RefreshDisplay(sender, e);

            // Shows the on value, then " | ", then the off value, both in the current conversion
            // mode and formatted with the invariant culture. For the defaults, that is the on
            // value 1 followed by the off value 0.
            this.ValueText = this.CurrentOnValue.ToStringOverride(CultureInfo.InvariantCulture) + " | " + this.CurrentOffValue.ToStringOverride(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Called from OnKeyDown on Enter. It sends CurrentOnValue to the bound variable.
        /// </summary>
        protected override void WriteDownValue()
        {
            // Values are written only while the cell is writable (state Normal); pressing in other
            // states has no effect on the variable.
            if (this.VisualizationState == VisualizationState.Normal)
            {
                // Nothing happens if there is no variable manager, if its value is null, or if the
                // variable already equals the on value. In that last case no redundant write and
                // no change event occur.
                if (this.VariableManager?.Value != null && !this.VariableManager.Value.Equals(this.CurrentOnValue))
                {

                    this.VariableManager.Value = this.CurrentOnValue;
                    // Raised only after a write has actually happened.
                    this.OnValueChangeInternal(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called from OnKeyUp on an Enter release with keyPressed set. It sends CurrentOffValue to
        /// the variable under the same state and value checks.
        /// </summary>
        protected override void WriteUpValue()
        {
            if (this.VisualizationState == VisualizationState.Normal)
            {
                // Skips the write when there is no manager, the value is null, or the variable
                // already holds the off value.
                if (this.VariableManager?.Value != null && !this.VariableManager.Value.Equals(this.CurrentOffValue))
                {

                    this.VariableManager.Value = this.CurrentOffValue;
                    // Change notification is raised only after the off value has been written.
                    this.OnValueChangeInternal(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        /// <summary>
        /// The field initializer runs in both constructors, so restored cells also get their own
        /// invoker.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Set between a key down and the next key up or focus loss. It gates the off write on an
        /// Enter release.
        /// </summary>
        private bool keyPressed;

        private void InitOnOffButtonValueCell()
        {
            // Must run once per instance, because each call adds another set of handlers. Pair
            // property changes are raised again under the cell's property names, and both change
            // events of each pair go to ValueChanged.
            this.OnValue.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.OnValue));
            this.OnValue.ConvertedValueChanged += this.ValueChanged;
            this.OnValue.SourceValueChanged += this.ValueChanged;
            // The pairs get the cell's current variable manager.
            this.OnValue.VariableManager = this.VariableManager;
            this.OffValue.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.OffValue));
            this.OffValue.ConvertedValueChanged += this.ValueChanged;
            this.OffValue.SourceValueChanged += this.ValueChanged;
            this.OffValue.VariableManager = this.VariableManager;

            // Sets the initial ValueText from the pairs just wired.
            this.RefreshDisplay(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles value changes from either pair. The changed value itself is not used, because
        /// the text is rebuilt from both pairs.
        /// </summary>
        private void ValueChanged(double value)
        {
            // When DisplayValue is false, a pair change neither refreshes the text nor marks the
            // variable array modified.
            if (this.DisplayValue)
            {
                this.RefreshDisplay(this, EventArgs.Empty);
                this.VariableArray.SetModified();
            }
        }
    }
}
