// Stand-in for the host framework: the variable manager, which connects an instrument element to a
// main platform variable and shows/writes its value.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Common.DataTypes;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.VariableVisualization;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Layouter;

namespace torneTec.Common.VariableAccessLib
{
    [Serializable]
    public abstract class VariableManagerBase : ISerializable, IVariableAdapterEvents, IVariableManagerEvents,
        IValueAccessAsDouble, IValueAccessAsString, IValueAccessAsObject, IValueAccessAsBitmask, ISupportsDragObjects,
        IConnectionAssignmentInternal, ICustomValueConversionInternal, IViConnectionAssignment, IViCustomValueConversion, IViDisplaySettingsAndFormats, IViValueAdjustmentAndIncrements,
        ISupportsMainVariableInternal, IVariableVisualizationProvider
    {
        public delegate void ValueConversionModeChangedEventHandler(ValueConversionMode newMode);
        public delegate void DisplayStringChangedEventHandler(string newString);
        public delegate void PageDisplayModeChangedEventHandler(PageDisplayMode mode);
        public delegate void ReadOnlyStateChangedEventHandler(bool readOnly);
        public delegate void TendencyChangedEventHandler(TendencyConstants tendency);

        public static readonly Regex RegularExpressionMinValueMacro = new Regex(@"\{%MINVALUE%\}", RegexOptions.IgnoreCase);
        public static readonly Regex RegularExpressionMaxValueMacro = new Regex(@"\{%MAXVALUE%\}", RegexOptions.IgnoreCase);

        private ValueConversionMode valueConversionMode = ValueConversionMode.Converted;
        private VariableAdapter mainVariable = new VariableAdapter();
        private string lastDisplayString = string.Empty;
        private double? lastNumericValue;
        private bool lastReadOnly;

        protected VariableManagerBase()
        {
        }

        protected VariableManagerBase(SerializationInfo info, StreamingContext context)
        {
            this.Guid = (Guid)info.GetValue("Guid", typeof(Guid));
            this.mainVariable = (VariableAdapter)info.GetValue("MainVariable", typeof(VariableAdapter)) ?? new VariableAdapter();
            this.valueConversionMode = (ValueConversionMode)info.GetValue("ValueConversionMode", typeof(ValueConversionMode));
            this.SourceDisplayFormat = (VariableDisplayFormat)info.GetValue("SourceDisplayFormat", typeof(VariableDisplayFormat));
            this.ConvertedDisplayFormat = (VariableDisplayFormat)info.GetValue("ConvertedDisplayFormat", typeof(VariableDisplayFormat));
            this.SmallIncrement = info.GetDouble("SmallIncrement");
            this.BigIncrement = info.GetDouble("BigIncrement");
        }

        public Guid Guid { get; private set; } = Guid.NewGuid();

        // ---- host context ----
        public ConnectionObject ConnectionObject { get; internal set; }
        public ConnectableInstrument Instrument { get; private set; }
        public object ClientComponentAccessProvider { get; private set; }
        public object OwningInstrumentsAttributes { get; private set; }
        public VariableDisplayFormat GlobalDisplayFormat { get; private set; }
        public bool LimitWriteValueFrequency { get; set; }
        public bool IsValid => true;
        public WriteMode WriteMode { get; set; }
        [NonSerialized]
        private VariableManagerPropertyAccess propertyAccess;
        public VariableManagerPropertyAccess VariableManagerPropertyAccess => this.propertyAccess ?? (this.propertyAccess = new VariableManagerPropertyAccess(this));
        public IConnectionAssignmentInternal ConnectionAssignment => this;
        public ICustomValueConversionInternal CustomValueConversion => this;
        public IViDisplaySettingsAndFormats DisplaySettingsAndFormatsAccessor => this;
        public IViValueAdjustmentAndIncrements ValueAdjustmentAndIncrementsAccessor => this;
        /// <summary>The row-level range checker is owned by the instrument's rows; none here.</summary>
        public RangeCheckObject RangeChecker { get; set; }
        protected virtual object RelatedAutomationObject => null;

        public void Initialize(object clientComponentAccessProvider, object owningInstrumentsAttributes, VariableDisplayFormat globalDisplayFormat, ConnectableInstrument instrument)
        {
            this.ClientComponentAccessProvider = clientComponentAccessProvider;
            this.OwningInstrumentsAttributes = owningInstrumentsAttributes;
            this.GlobalDisplayFormat = globalDisplayFormat;
            this.Instrument = instrument;
            if (clientComponentAccessProvider is IServiceProvider services && services.GetService(typeof(ConnectionObject)) is ConnectionObject co)
            {
                this.ConnectionObject = co;
            }

            if (this.SourceDisplayFormat == null)
            {
                this.SourceDisplayFormat = new VariableDisplayFormat(globalDisplayFormat?.Format ?? "G6");
            }

            if (this.ConvertedDisplayFormat == null)
            {
                this.ConvertedDisplayFormat = new VariableDisplayFormat(globalDisplayFormat?.Format ?? "G6");
            }

            this.SourceDisplayFormat.DisplayFormatChanged -= this.OnDisplayFormatChanged;
            this.SourceDisplayFormat.DisplayFormatChanged += this.OnDisplayFormatChanged;
            this.ConvertedDisplayFormat.DisplayFormatChanged -= this.OnDisplayFormatChanged;
            this.ConvertedDisplayFormat.DisplayFormatChanged += this.OnDisplayFormatChanged;
        }

        // ---- connection ----
        public VariableAdapter MainVariable => this.mainVariable;
        public VariableAdapter MainVariableAdapter => this.mainVariable;
        public bool IsConnected => this.mainVariable.IsConnected;
        public bool IsMappingVariableInfo => this.mainVariable.IsMappingVariableInfo;
        public bool IsMappingValid => this.mainVariable.IsMappingValid;
        public bool IsMappingResolvedToVariable => this.mainVariable.IsMappingResolvedToVariable;
        /// <summary>False while a stored connection cannot be resolved on the platform.</summary>
        public bool Enabled => this.IsConnected || this.mainVariable.Path == null;
        public IVaVariableInfo GetVariableInfo() => this.mainVariable.GetVariableInfo();
        protected PlatformVariable Variable => this.GetVariableInfo() as PlatformVariable;

        public bool IsSameVariable(IVaVariableInfo info)
        {
            var own = this.GetVariableInfo();
            return own != null && info != null && string.Equals(own.Path, info.Path, StringComparison.Ordinal);
        }

        public bool VariableIsSupported(IVaVariableInfo info) => this.ConnectionObject?.VariableIsSupported(info) ?? info != null;

        public virtual bool IsMainVariableSupported() => true;

        bool ISupportsMainVariableInternal.IsMainVariableValid => !this.IsConnected || this.IsMainVariableSupported();

        /// <summary>Automation view of the main variable: its path; setting a path (or null) connects it.</summary>
        object ISupportsMainVariableInternal.MainVariable
        {
            get => this.GetVariableInfo()?.Path;
            set
            {
                var connectionObject = this.ConnectionObject;
                if (connectionObject is IAutomationMainVariableSupport automation)
                {
                    automation.ConnectMainVariable(value, this);
                }
                else if (connectionObject != null)
                {
                    connectionObject.ConnectAsMainVariable(value == null ? null : connectionObject.VarAccessManager.GetVariableInfo(value), this);
                }
            }
        }

        /// <summary>Creates the editing/drawing visualization of the variable (enumeration texts as choices).</summary>
        public IVariableVisualization CreateVariableVisualization()
        {
            // The choices are asked again whenever the variable or the conversion mode changes.
            return new VariableVisualization(this, () => this.Variable != null && this.Variable.EnumerationValues.Count > 0 && this.valueConversionMode == ValueConversionMode.Converted
                ? this.Variable.EnumerationValues.Values.ToList()
                : null);
        }

        public virtual bool IsAdditionalWriteVariableSupported(VariableAdapter variableAdapter) => true;

        /// <summary>Connects the main variable (null disconnects it) and raises the change events.</summary>
        public virtual void ConnectMainVariable(IVaVariableAccessor accessor)
        {
            var oldInfo = this.GetVariableInfo();
            this.OnVariableChanging(EventArgs.Empty);
            this.mainVariable.ValueChanged -= this.OnMainValueChanged;
            this.mainVariable.StateChanged -= this.OnMainStateChanged;
            if (this.Variable != null)
            {
                this.Variable.CalibrationChanged -= this.OnCalibrationChanged;
            }

            this.mainVariable.Disconnect();
            if (accessor != null)
            {
                this.mainVariable.Connect(accessor);
                this.mainVariable.ValueChanged += this.OnMainValueChanged;
                this.mainVariable.StateChanged += this.OnMainStateChanged;
                if (this.Variable != null)
                {
                    this.Variable.CalibrationChanged += this.OnCalibrationChanged;
                }
            }

            this.lastNumericValue = null;
            this.Tendency = TendencyConstants.Old;
            this.MinMaxValue.Reset();
            this.OnMainConnectionChanged(new ConnectionChangeEventArgs(oldInfo, this.GetVariableInfo()));
            this.OnVariableChanged(EventArgs.Empty);
            this.stateChanged?.Invoke(this, EventArgs.Empty);
            this.RaiseValueEvents();
        }

        public virtual void LoadConnections()
        {
            var manager = this.ConnectionObject?.VarAccessManager;
            if (!this.mainVariable.IsConnected && this.mainVariable.Path != null && manager != null)
            {
                var info = manager.GetVariableInfo(this.mainVariable.Path);
                if (info != null)
                {
                    this.ConnectMainVariable(manager.GetVariableAccessor(info, VaVariableAccessType.WriteValue));
                }
                else
                {
                    // The stored variable is not on the platform: the manager is now disabled.
                    this.OnVariableChanged(EventArgs.Empty);
                    this.stateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public virtual void SaveConnections()
        {
        }

        // ---- variable properties ----
        public BaseType DataType => this.mainVariable.DataType;
        public VaVariableCharacteristicsConstants VariableCharacteristics => this.GetVariableInfo()?.VariableCharacteristics ?? VaVariableCharacteristicsConstants.vcInvalid;
        public VaVariableConversionTypeConstants ConversionType => this.Variable?.ConversionType ?? VaVariableConversionTypeConstants.Unknown;
        public string DisplayName => this.mainVariable.DisplayName;
        public string Unit => this.GetVariableInfo()?.Unit ?? string.Empty;
        public string Description => this.GetVariableInfo()?.Description ?? string.Empty;
        public bool ReadOnly => this.GetVariableInfo()?.Readonly ?? false;
        public bool OnlyValuesFromList => this.ConversionType == VaVariableConversionTypeConstants.VaEnumerationConversion;
        public string ConversionModeName => this.valueConversionMode == ValueConversionMode.Converted ? "Converted" : "Source";

        public int NumberOfBitsInBitMask
        {
            get
            {
                double max = this.GetVariableInfo()?.Max ?? double.MaxValue;
                if (max >= 1 && max < 4294967296.0)
                {
                    return Math.Max(1, (int)Math.Ceiling(Math.Log(max + 1, 2)));
                }

                return 32;
            }
        }

        /// <summary>Lower limit of the variable in the current conversion mode.</summary>
        public double MinWeak => this.ToCurrent(this.GetVariableInfo()?.Min ?? double.MinValue);

        public double MaxWeak => this.ToCurrent(this.GetVariableInfo()?.Max ?? double.MaxValue);

        // ---- conversion and display ----
        public VariableDisplayFormat SourceDisplayFormat { get; private set; } = new VariableDisplayFormat();
        public VariableDisplayFormat ConvertedDisplayFormat { get; private set; } = new VariableDisplayFormat();
        public VariableDisplayFormat CurrentDisplayFormat => this.valueConversionMode == ValueConversionMode.Converted ? this.ConvertedDisplayFormat : this.SourceDisplayFormat;

        public ValueConversionMode ValueConversionMode
        {
            get => this.valueConversionMode;
            set
            {
                if (this.valueConversionMode != value)
                {
                    this.valueConversionMode = value;
                    this.valueConversionModeChanged?.Invoke(value);
                    this.RaiseDisplayStringIfChanged();
                }
            }
        }

        /// <summary>The value as text: enumeration text or number in the current display format.</summary>
        public string DisplayString
        {
            get
            {
                object raw = this.mainVariable.Read();
                if (raw == null)
                {
                    return string.Empty;
                }

                if (raw is string s)
                {
                    return s;
                }

                double source = Convert.ToDouble(raw, CultureInfo.InvariantCulture);
                if (this.valueConversionMode == ValueConversionMode.Converted)
                {
                    var variable = this.Variable;
                    if (variable != null && variable.EnumerationValues.TryGetValue((long)Math.Round(source), out string text))
                    {
                        return text;
                    }

                    return this.ConvertedDisplayFormat.GetFormattedValue(this.ToCurrent(source));
                }

                return this.SourceDisplayFormat.GetFormattedValue(source);
            }
        }

        public bool ValueAvailable => this.mainVariable.Read() != null;

        /// <summary>The value in the current conversion mode (number, or text for string variables); null without a value.</summary>
        public object Value
        {
            get
            {
                object raw = this.mainVariable.Read();
                return raw is double d ? this.ToCurrent(d) : raw;
            }

            set
            {
                if (value == null || this.ReadOnly || !this.IsConnected)
                {
                    return;
                }

                object source = value;
                if (!(value is string) || this.VariableCharacteristics != VaVariableCharacteristicsConstants.vcString)
                {
                    source = this.ToSource(Convert.ToDouble(value, CultureInfo.CurrentCulture));
                }

                this.WriteSourceValue(source);
            }
        }

        public object WorkPageValue => this.Variable?.WorkPageValue is double d ? this.ToCurrent(d) : this.Variable?.WorkPageValue;

        /// <summary>Writes a source value to the main variable (and, in derived managers, to the additional write variables).</summary>
        protected virtual void WriteSourceValue(object source)
        {
            this.mainVariable.Write(source);
        }

        protected double ToCurrent(double source)
        {
            var variable = this.Variable;
            if (variable == null || this.valueConversionMode != ValueConversionMode.Converted || double.IsInfinity(source) || Math.Abs(source) == double.MaxValue)
            {
                return source;
            }

            return variable.ToConverted(source);
        }

        protected double ToSource(double current)
        {
            var variable = this.Variable;
            return variable == null || this.valueConversionMode != ValueConversionMode.Converted ? current : variable.ToSource(current);
        }

        bool IValueAccessAsDouble.IsSupported => this.mainVariable.Read() is double;
        bool IValueAccessAsDouble.IsSourceSupported => this.mainVariable.Read() is double;
        double IValueAccessAsDouble.SourceValue => this.mainVariable.Read() is double d ? d : double.NaN;

        double IValueAccessAsDouble.Value
        {
            get => this.Value is double d ? d : double.NaN;
            set => this.Value = value;
        }

        string IValueAccessAsString.Value
        {
            get => this.DisplayString;
            set
            {
                if (value == null || this.ReadOnly || !this.IsConnected)
                {
                    return;
                }

                object source = this.ParseText(value);
                if (source != null)
                {
                    this.WriteSourceValue(source);
                }
            }
        }

        /// <summary>The source value a text stands for, or null when the variable cannot take the text.</summary>
        internal object ParseText(string value)
        {
            if (this.VariableCharacteristics == VaVariableCharacteristicsConstants.vcString)
            {
                return value;
            }

            var variable = this.Variable;
            if (this.valueConversionMode == ValueConversionMode.Converted && variable != null)
            {
                foreach (var pair in variable.EnumerationValues)
                {
                    if (string.Equals(pair.Value, value.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        return (double)pair.Key;
                    }
                }
            }

            if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double d)
                || double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return this.ToSource(d);
            }

            return null;
        }

        object IValueAccessAsObject.Value
        {
            get => this.Value;
            set => this.Value = value;
        }

        bool IValueAccessAsBitmask.IsSupported => this.mainVariable.Read() is double;

        ulong IValueAccessAsBitmask.Value
        {
            get => this.mainVariable.Read() is double d && d >= 0 ? (ulong)Math.Round(d) : 0UL;
            set
            {
                if (!this.ReadOnly && this.IsConnected)
                {
                    this.WriteSourceValue((double)value);
                }
            }
        }

        // ---- increments ----
        private double smallIncrement = 1.0;
        private double bigIncrement = 10.0;

        public double SmallIncrement
        {
            get => this.smallIncrement;
            set
            {
                this.smallIncrement = value;
                this.incrementsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double BigIncrement
        {
            get => this.bigIncrement;
            set
            {
                this.bigIncrement = value;
                this.incrementsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public string IncrementString => string.Format(CultureInfo.CurrentCulture, "{0} / {1}", this.SmallIncrement, this.BigIncrement);
        public void IncrementSmall() => this.AddToValue(this.SmallIncrement);
        public void IncrementBig() => this.AddToValue(this.BigIncrement);
        public void DecrementSmall() => this.AddToValue(-this.SmallIncrement);
        public void DecrementBig() => this.AddToValue(-this.BigIncrement);

        private void AddToValue(double step)
        {
            if (this.Value is double d)
            {
                double max = this.MaxWeak;
                double min = this.MinWeak;
                this.Value = Math.Min(Math.Max(d + step, min), max);
            }
        }

        // ---- min/max tracking, tendency, pages ----
        public MinMaxValueTracker MinMaxValue { get; } = new MinMaxValueTracker();
        public TendencyConstants Tendency { get; private set; } = TendencyConstants.Old;
        private PageDisplayMode pageDisplayMode = PageDisplayMode.WorkingPage;

        public PageDisplayMode PageDisplayMode
        {
            get => this.pageDisplayMode;
            set
            {
                if (this.pageDisplayMode != value)
                {
                    this.pageDisplayMode = value;
                    this.pageDisplayModeChanged?.Invoke(value);
                }
            }
        }
        public VaRefPageStatusConstants ReferencePageStatus => this.Variable?.ReferencePageStatus ?? VaRefPageStatusConstants.Inactive;
        public bool IsDelayedAdjustmentActive => this.Variable?.DelayedAdjustmentActive ?? false;

        // ---- events ----
        [NonSerialized] private EventHandler valueChanged;
        [NonSerialized] private EventHandler variableChanged;
        [NonSerialized] private EventHandler variableChanging;
        [NonSerialized] private EventHandler stateChanged;
        [NonSerialized] private EventHandler pageChanged;
        [NonSerialized] private EventHandler refValueChanged;
        [NonSerialized] private EventHandler toggleDelayedAdjustment;
        [NonSerialized] private EventHandler incrementsChanged;
        [NonSerialized] private MainConnectionChangeEventHandler mainConnectionChanged;
        [NonSerialized] private ValueConversionModeChangedEventHandler valueConversionModeChanged;
        [NonSerialized] private DisplayStringChangedEventHandler displayStringChanged;
        [NonSerialized] private PageDisplayModeChangedEventHandler pageDisplayModeChanged;
        [NonSerialized] private ReadOnlyStateChangedEventHandler readOnlyStateChanged;
        [NonSerialized] private TendencyChangedEventHandler tendencyChanged;

        public event EventHandler ValueChanged { add => this.valueChanged += value; remove => this.valueChanged -= value; }
        public event EventHandler VariableChanged { add => this.variableChanged += value; remove => this.variableChanged -= value; }
        public event EventHandler VariableChanging { add => this.variableChanging += value; remove => this.variableChanging -= value; }
        public event EventHandler StateChanged { add => this.stateChanged += value; remove => this.stateChanged -= value; }
        public event EventHandler PageChanged { add => this.pageChanged += value; remove => this.pageChanged -= value; }
        public event EventHandler RefValueChanged { add => this.refValueChanged += value; remove => this.refValueChanged -= value; }
        public event EventHandler ToggleDelayedAjustment { add => this.toggleDelayedAdjustment += value; remove => this.toggleDelayedAdjustment -= value; }
        public event EventHandler IncrementsChanged { add => this.incrementsChanged += value; remove => this.incrementsChanged -= value; }
        public event MainConnectionChangeEventHandler MainConnectionChanged { add => this.mainConnectionChanged += value; remove => this.mainConnectionChanged -= value; }
        public event ValueConversionModeChangedEventHandler ValueConversionModeChanged { add => this.valueConversionModeChanged += value; remove => this.valueConversionModeChanged -= value; }
        public event DisplayStringChangedEventHandler DisplayStringChanged { add => this.displayStringChanged += value; remove => this.displayStringChanged -= value; }
        public event PageDisplayModeChangedEventHandler PageDisplayModeChanged { add => this.pageDisplayModeChanged += value; remove => this.pageDisplayModeChanged -= value; }
        public event ReadOnlyStateChangedEventHandler ReadOnlyStateChanged { add => this.readOnlyStateChanged += value; remove => this.readOnlyStateChanged -= value; }
        public event TendencyChangedEventHandler TendencyChanged { add => this.tendencyChanged += value; remove => this.tendencyChanged -= value; }

        protected virtual void OnValueChanged(EventArgs e) => this.valueChanged?.Invoke(this, e);
        protected virtual void OnVariableChanged(EventArgs e) => this.variableChanged?.Invoke(this, e);
        protected virtual void OnVariableChanging(EventArgs e) => this.variableChanging?.Invoke(this, e);
        protected virtual void OnMainConnectionChanged(ConnectionChangeEventArgs e) => this.mainConnectionChanged?.Invoke(this, e);

        private void OnMainValueChanged(object sender, EventArgs e) => this.RaiseValueEvents();

        private void OnMainStateChanged(object sender, EventArgs e)
        {
            this.RaiseReadOnlyIfChanged();
            this.stateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raises the page, delayed-adjustment or reference-value event for a change of the variable's calibration.</summary>
        private void OnCalibrationChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = e.PropertyName == nameof(PlatformVariable.ReferencePageStatus) ? this.pageChanged
                : e.PropertyName == nameof(PlatformVariable.DelayedAdjustmentActive) ? this.toggleDelayedAdjustment : this.refValueChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseReadOnlyIfChanged()
        {
            if (this.ReadOnly != this.lastReadOnly)
            {
                this.lastReadOnly = this.ReadOnly;
                this.readOnlyStateChanged?.Invoke(this.lastReadOnly);
            }
        }

        private void OnDisplayFormatChanged(DisplayFormatMode mode) => this.RaiseDisplayStringIfChanged();

        private void RaiseValueEvents()
        {
            object raw = this.mainVariable.Read();
            if (raw is double d)
            {
                var tendency = this.lastNumericValue == null ? TendencyConstants.Old
                    : d > this.lastNumericValue ? TendencyConstants.Up
                    : d < this.lastNumericValue ? TendencyConstants.Down : TendencyConstants.Equal;
                this.lastNumericValue = d;
                this.MinMaxValue.Track(this.ToCurrent(d));
                if (tendency != this.Tendency)
                {
                    this.Tendency = tendency;
                    this.tendencyChanged?.Invoke(tendency);
                }
            }

            this.RaiseReadOnlyIfChanged();
            this.OnValueChanged(EventArgs.Empty);
            this.RaiseDisplayStringIfChanged();
        }

        private void RaiseDisplayStringIfChanged()
        {
            string text = this.DisplayString;
            if (text != this.lastDisplayString)
            {
                this.lastDisplayString = text;
                this.displayStringChanged?.Invoke(text);
            }
        }

        // ---- menus and dialogs ----
        public ContextMenuStrip VariablePropertiesMenu
        {
            get
            {
                var menu = new ContextMenuStrip();
                var info = this.GetVariableInfo();
                if (info != null)
                {
                    menu.Items.Add(new ToolStripMenuItem("Variable properties", null, (s, e) => MessageBox.Show(
                        string.Format(CultureInfo.CurrentCulture, "{0}\nType: {1}\nRange: {2} .. {3} {4}\n{5}", info.Path, info.DataType, info.Min, info.Max, info.Unit, info.Description),
                        info.Name)));
                }

                return menu;
            }
        }

        /// <summary>Items to switch the shown value between source and converted value.</summary>
        public ContextMenuStrip GetDisplayValueMenu(VariableManagerBase[] managers)
        {
            var menu = new ContextMenuStrip();
            var targets = managers ?? new[] { this };
            foreach (var mode in new[] { ValueConversionMode.Source, ValueConversionMode.Converted })
            {
                var item = new ToolStripMenuItem(mode == ValueConversionMode.Source ? "Source value" : "Converted value")
                {
                    Checked = this.ValueConversionMode == mode,
                    Enabled = this.IsConnected,
                };
                item.Click += (s, e) => { foreach (var m in targets) { m.ValueConversionMode = mode; } };
                menu.Items.Add(item);
            }

            return menu;
        }

        /// <summary>For enumeration variables, one item per value text that writes that value.</summary>
        public ContextMenuStrip GetWriteValueContextMenu(VariableManagerBase[] managers)
        {
            var menu = new ContextMenuStrip();
            var variable = this.Variable;
            if (variable != null && !this.ReadOnly && variable.EnumerationValues.Count > 0)
            {
                var targets = managers ?? new[] { this };
                foreach (var pair in variable.EnumerationValues)
                {
                    double key = pair.Key;
                    var item = new ToolStripMenuItem(pair.Value) { Checked = this.mainVariable.Read() is double d && d == key };
                    item.Click += (s, e) => { foreach (var m in targets.Where(t => !t.ReadOnly)) { m.WriteSourceValue(key); } };
                    menu.Items.Add(item);
                }
            }

            return menu;
        }

        /// <summary>Items for the connected variables: disconnect.</summary>
        public ContextMenuStrip GetVariableMenu(VariableManagerBase[] managers)
        {
            var menu = new ContextMenuStrip();
            var targets = (managers ?? new[] { this }).Where(m => m.IsConnected).ToArray();
            var item = new ToolStripMenuItem("Disconnect variable") { Enabled = targets.Length > 0 };
            item.Click += (s, e) =>
            {
                foreach (var m in targets)
                {
                    if (m.ConnectionObject != null)
                    {
                        m.ConnectionObject.DisconnectAllVariables(m);
                    }
                    else
                    {
                        m.ConnectMainVariable(null);
                    }
                }
            };
            menu.Items.Add(item);
            return menu;
        }

        /// <summary>Shows a dialog with one check box per bit; OK writes the resulting value.</summary>
        public void ShowToggleBitsDialog(string initialKey)
        {
            if (this.ReadOnly || !this.IsConnected)
            {
                return;
            }

            ulong current = ((IValueAccessAsBitmask)this).Value;
            using (var form = new Form { Text = this.DisplayName, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, Width = 260, Height = 360 })
            {
                var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                for (int bit = 0; bit < this.NumberOfBitsInBitMask; bit++)
                {
                    list.Items.Add("Bit " + bit, (current & (1UL << bit)) != 0);
                }

                if (int.TryParse(initialKey, out int toggle) && toggle >= 0 && toggle < list.Items.Count)
                {
                    list.SetItemChecked(toggle, !list.GetItemChecked(toggle));
                }

                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    ulong result = 0;
                    foreach (int index in list.CheckedIndices)
                    {
                        result |= 1UL << index;
                    }

                    ((IValueAccessAsBitmask)this).Value = result;
                }
            }
        }

        // ---- drag data ----
        public void FillDataObject(ref IClipboardDataContainer container)
        {
            var info = this.GetVariableInfo();
            if (info != null && container != null)
            {
                container.SetData(VariableAccessManager.VariableFormat, new VaVariableInfos(new[] { info }));
            }
        }

        public void FillDataObject(ref IClipboardDataContainer container, System.Drawing.Point point) => this.FillDataObject(ref container);

        // ---- serialization ----
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Guid", this.Guid);
            info.AddValue("MainVariable", this.mainVariable);
            info.AddValue("ValueConversionMode", this.valueConversionMode);
            info.AddValue("SourceDisplayFormat", this.SourceDisplayFormat);
            info.AddValue("ConvertedDisplayFormat", this.ConvertedDisplayFormat);
            info.AddValue("SmallIncrement", this.SmallIncrement);
            info.AddValue("BigIncrement", this.BigIncrement);
        }
    }

    /// <summary>Tracks the smallest and largest value seen while enabled.</summary>
    [Serializable]
    public class MinMaxValueTracker
    {
        [NonSerialized] private EventHandler minValueChanged;
        [NonSerialized] private EventHandler maxValueChanged;

        public bool Enabled { get; set; }
        public double? Min { get; private set; }
        public double? Max { get; private set; }
        /// <summary>Smallest tracked value; NaN before the first tracked value.</summary>
        public double MinValue => this.Min ?? double.NaN;
        public double MaxValue => this.Max ?? double.NaN;

        public event EventHandler MinValueChanged { add => this.minValueChanged += value; remove => this.minValueChanged -= value; }
        public event EventHandler MaxValueChanged { add => this.maxValueChanged += value; remove => this.maxValueChanged -= value; }

        public void Track(double value)
        {
            if (!this.Enabled)
            {
                return;
            }

            if (this.Min == null || value < this.Min)
            {
                this.Min = value;
                this.minValueChanged?.Invoke(this, EventArgs.Empty);
            }

            if (this.Max == null || value > this.Max)
            {
                this.Max = value;
                this.maxValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Reset()
        {
            bool hadValues = this.Min != null || this.Max != null;
            this.Min = null;
            this.Max = null;
            if (hadValues)
            {
                this.minValueChanged?.Invoke(this, EventArgs.Empty);
                this.maxValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
