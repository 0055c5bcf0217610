// Stand-in for the host framework: a value given both as source (raw) value and as converted
// value, and a range of two such values, as the property grid edits them.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using torneTec.Common.Automation;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>Which limit of the connected variable a synchronized value pair follows.</summary>
    public enum SyncProperty
    {
        Min,
        Max,
    }

    /// <summary>
    /// A value held as source value and as converted value. Each is set on its own and raises its
    /// own change event and PropertyChanged. A pair created with a SyncProperty follows the weak
    /// limit of the connected variable manager while one is set.
    /// </summary>
    [Serializable]
    public class SourceConvertedValuePair2 : INotifyPropertyChanged
    {
        private double sourceValue;
        private double convertedValue;
        private readonly SyncProperty? syncProperty;

        [NonSerialized]
        private VariableManagerBase variableManager;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event Action<double> SourceValueChanged;

        [field: NonSerialized]
        public event Action<double> ConvertedValueChanged;

        public SourceConvertedValuePair2(double sourceValue, double convertedValue, bool sourceValueIsPhysical)
            : this(sourceValue, convertedValue, sourceValueIsPhysical, false)
        {
        }

        public SourceConvertedValuePair2(double sourceValue, double convertedValue, bool sourceValueIsPhysical, bool isLegacyValue)
        {
            this.sourceValue = sourceValue;
            this.convertedValue = convertedValue;
            SourceValueIsPhysical = sourceValueIsPhysical;
            IsLegacyValue = isLegacyValue;
        }

        public SourceConvertedValuePair2(double defaultValue, SyncProperty syncProperty, bool sourceValueIsPhysical)
            : this(defaultValue, defaultValue, sourceValueIsPhysical, false)
        {
            this.syncProperty = syncProperty;
        }

        public bool SourceValueIsPhysical { get; }

        /// <summary>True for a value read from an old format that stored one number for both.</summary>
        public bool IsLegacyValue { get; }

        /// <summary>The variable manager whose conversion mode (and, if synchronized, limits) apply.</summary>
        public VariableManagerBase VariableManager
        {
            get => variableManager;
            set => variableManager = value;
        }

        /// <summary>The conversion mode of the variable manager; Converted while none is set.</summary>
        public ValueConversionMode ConversionMode => variableManager?.ValueConversionMode ?? ValueConversionMode.Converted;

        public double SourceValue
        {
            get => SyncedValue ?? sourceValue;
            set
            {
                if (syncProperty.HasValue && variableManager != null || sourceValue == value)
                {
                    return;
                }
                sourceValue = value;
                SourceValueChanged?.Invoke(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SourceValue)));
            }
        }

        public double ConvertedValue
        {
            get => SyncedValue ?? convertedValue;
            set
            {
                if (syncProperty.HasValue && variableManager != null || convertedValue == value)
                {
                    return;
                }
                convertedValue = value;
                ConvertedValueChanged?.Invoke(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConvertedValue)));
            }
        }

        private double? SyncedValue
        {
            get
            {
                if (!syncProperty.HasValue || variableManager == null)
                {
                    return null;
                }
                return syncProperty.Value == SyncProperty.Min ? variableManager.MinWeak : variableManager.MaxWeak;
            }
        }

        public override string ToString()
        {
            return ConversionMode == ValueConversionMode.Converted ? ConvertedValue.ToStringOverride() : SourceValue.ToStringOverride();
        }
    }

    /// <summary>A range of two source/converted value pairs; the range forwards their change events.</summary>
    [Serializable]
    public class SourceConvertedValueRange
    {
        [field: NonSerialized]
        public event Action<double> MinimumSourceValueChanged;

        [field: NonSerialized]
        public event Action<double> MinimumConvertedValueChanged;

        [field: NonSerialized]
        public event Action<double> MaximumSourceValueChanged;

        [field: NonSerialized]
        public event Action<double> MaximumConvertedValueChanged;

        public SourceConvertedValueRange(double minimumSource, double minimumConverted, double maximumSource, double maximumConverted, bool sourceValueIsPhysical)
        {
            Minimum = new SourceConvertedValuePair2(minimumSource, minimumConverted, sourceValueIsPhysical);
            Maximum = new SourceConvertedValuePair2(maximumSource, maximumConverted, sourceValueIsPhysical);
            Subscribe();
        }

        public SourceConvertedValuePair2 Minimum { get; }

        public SourceConvertedValuePair2 Maximum { get; }

        public VariableManagerBase VariableManager
        {
            get => Minimum.VariableManager;
            set
            {
                Minimum.VariableManager = value;
                Maximum.VariableManager = value;
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The pairs' events are not stored, so forwarding is hooked again after loading.
            Subscribe();
        }

        private void Subscribe()
        {
            Minimum.SourceValueChanged -= OnMinimumSourceValueChanged;
            Minimum.SourceValueChanged += OnMinimumSourceValueChanged;
            Minimum.ConvertedValueChanged -= OnMinimumConvertedValueChanged;
            Minimum.ConvertedValueChanged += OnMinimumConvertedValueChanged;
            Maximum.SourceValueChanged -= OnMaximumSourceValueChanged;
            Maximum.SourceValueChanged += OnMaximumSourceValueChanged;
            Maximum.ConvertedValueChanged -= OnMaximumConvertedValueChanged;
            Maximum.ConvertedValueChanged += OnMaximumConvertedValueChanged;
        }

        private void OnMinimumSourceValueChanged(double value) => MinimumSourceValueChanged?.Invoke(value);

        private void OnMinimumConvertedValueChanged(double value) => MinimumConvertedValueChanged?.Invoke(value);

        private void OnMaximumSourceValueChanged(double value) => MaximumSourceValueChanged?.Invoke(value);

        private void OnMaximumConvertedValueChanged(double value) => MaximumConvertedValueChanged?.Invoke(value);
    }
}
