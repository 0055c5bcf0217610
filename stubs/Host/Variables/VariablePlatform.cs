// Stand-in for the host framework: the in-memory real-time variable platform.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using torneTec.Common.DataTypes;

namespace torneTec.Common.VariableAccessLib
{
    /// <summary>
    /// One variable of the platform. Its value changes only when written (by the platform side
    /// through <see cref="Value"/>, or by a connected instrument through an accessor).
    /// </summary>
    [Serializable]
    public class PlatformVariable : IVaDeviceVariableInfo, IVariablePathSerialization
    {
        private readonly List<IVaVariableInfo> elements = new List<IVaVariableInfo>();
        private object value;
        private bool readOnly;
        private VaRefPageStatusConstants referencePageStatus;
        private bool delayedAdjustmentActive;
        private object workPageValue;
        [NonSerialized]
        private EventHandler valueChanged;
        [NonSerialized]
        private EventHandler stateChanged;
        [NonSerialized]
        private PropertyChangedEventHandler calibrationChanged;

        public PlatformVariable(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A variable needs a path.", nameof(path));
            }

            this.Path = path;
            this.Name = path.Substring(path.LastIndexOf('/') + 1);
        }

        public string Name { get; set; }
        public string Path { get; }
        public string OriginPath { get; set; }
        public BaseType DataType { get; set; } = BaseType.Double;
        public VaVariableCharacteristicsConstants VariableCharacteristics { get; set; } = VaVariableCharacteristicsConstants.vcNumericalVariable;
        public double Min { get; set; } = double.MinValue;
        public double Max { get; set; } = double.MaxValue;
        public string Unit { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        /// <summary>Whether instruments may write the variable; a change raises <see cref="StateChanged"/>.</summary>
        public bool Readonly
        {
            get => this.readOnly;
            set
            {
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    this.stateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Converted value = source value * Factor + Offset.</summary>
        public double Factor { get; set; } = 1.0;
        public double Offset { get; set; }
        /// <summary>Texts of an enumeration variable, by source value.</summary>
        public IDictionary<long, string> EnumerationValues { get; } = new SortedDictionary<long, string>();
        /// <summary>The conversion kind; by default enumeration when texts exist, else linear.</summary>
        public VaVariableConversionTypeConstants? ConversionTypeOverride { get; set; }

        public VaVariableConversionTypeConstants ConversionType =>
            this.ConversionTypeOverride ?? (this.EnumerationValues.Count > 0 ? VaVariableConversionTypeConstants.VaEnumerationConversion : VaVariableConversionTypeConstants.VA_RAW_CONVERSION);

        /// <summary>A mapping item: a name that the platform's variable mapping resolves to another variable.</summary>
        public bool IsMapping { get; set; }
        /// <summary>The variable a mapping item resolves to; null while the mapping is unresolved.</summary>
        public PlatformVariable MappedVariable { get; set; }
        /// <summary>False when the mapping item's definition is broken.</summary>
        public bool IsMappingValid { get; set; } = true;

        /// <summary>The calibration's reference page state; a change raises <see cref="CalibrationChanged"/>, as the next two do.</summary>
        public VaRefPageStatusConstants ReferencePageStatus
        {
            get => this.referencePageStatus;
            set => this.SetCalibration(ref this.referencePageStatus, value, nameof(this.ReferencePageStatus));
        }

        /// <summary>Whether the calibration's delayed adjustment is on.</summary>
        public bool DelayedAdjustmentActive
        {
            get => this.delayedAdjustmentActive;
            set => this.SetCalibration(ref this.delayedAdjustmentActive, value, nameof(this.DelayedAdjustmentActive));
        }

        /// <summary>The value on the calibration's work page; the current value until one is set.</summary>
        public object WorkPageValue
        {
            get => this.workPageValue ?? this.value;
            set => this.SetCalibration(ref this.workPageValue, this.Coerce(value), nameof(this.WorkPageValue));
        }

        public IReadOnlyList<IVaVariableInfo> Elements => this.elements;

        public object ConnectionAutomationObject => this.Path;

        /// <summary>The current value; null until the first write.</summary>
        public object Value
        {
            get => this.value;
            set
            {
                object newValue = this.Coerce(value);
                if (!object.Equals(newValue, this.value))
                {
                    this.value = newValue;
                    this.valueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ValueChanged
        {
            add => this.valueChanged += value;
            remove => this.valueChanged -= value;
        }

        public event EventHandler StateChanged
        {
            add => this.stateChanged += value;
            remove => this.stateChanged -= value;
        }

        public event PropertyChangedEventHandler CalibrationChanged
        {
            add => this.calibrationChanged += value;
            remove => this.calibrationChanged -= value;
        }

        public void AddElement(PlatformVariable element)
        {
            this.elements.Add(element);
        }

        public double ToConverted(double source) => source * this.Factor + this.Offset;

        public double ToSource(double converted) => this.Factor == 0 ? converted - this.Offset : (converted - this.Offset) / this.Factor;

        public override string ToString() => this.Path;

        private void SetCalibration<T>(ref T field, T newValue, string name)
        {
            if (!object.Equals(field, newValue))
            {
                field = newValue;
                this.calibrationChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        private object Coerce(object v)
        {
            if (v == null)
            {
                return null;
            }

            if (this.VariableCharacteristics == VaVariableCharacteristicsConstants.vcString)
            {
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }

            double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            return this.DataType == BaseType.Single ? (double)(float)d : d;
        }
    }

    /// <summary>
    /// The in-memory variable platform. <see cref="Default"/> is the platform that the default
    /// <see cref="VariableAccessManager"/> serves.
    /// </summary>
    public class VariablePlatform
    {
        private readonly Dictionary<string, PlatformVariable> variables = new Dictionary<string, PlatformVariable>(StringComparer.Ordinal);

        public static VariablePlatform Default { get; } = new VariablePlatform();

        public IEnumerable<PlatformVariable> Variables => this.variables.Values.ToList();

        /// <summary>Adds a variable (and its elements) and returns it.</summary>
        public PlatformVariable Add(PlatformVariable variable)
        {
            this.variables[variable.Path] = variable;
            foreach (PlatformVariable element in variable.Elements.OfType<PlatformVariable>())
            {
                this.Add(element);
            }

            return variable;
        }

        /// <summary>Creates and adds a numerical variable (use <see cref="Add"/> for other kinds).</summary>
        public PlatformVariable AddVariable(string path, BaseType dataType = BaseType.Double, double min = double.MinValue, double max = double.MaxValue, string unit = "", bool readOnly = false)
        {
            return this.Add(new PlatformVariable(path)
            {
                DataType = dataType,
                Min = min,
                Max = max,
                Unit = unit ?? string.Empty,
                Readonly = readOnly,
            });
        }

        public PlatformVariable GetVariable(string path)
        {
            return path != null && this.variables.TryGetValue(path, out var v) ? v : null;
        }

        public bool Remove(string path) => this.variables.Remove(path);

        public void Clear() => this.variables.Clear();

        /// <summary>Writes a value as the platform (the model) would.</summary>
        public void Write(string path, object value)
        {
            var variable = this.GetVariable(path) ?? throw new ArgumentException("Unknown variable " + path, nameof(path));
            variable.Value = value;
        }

        public object Read(string path) => this.GetVariable(path)?.Value;
    }
}
