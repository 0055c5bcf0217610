// Stand-in for the host framework: the numeric display format of a variable manager.
using System;
using System.Globalization;
using torneTec.Common.Automation;

namespace torneTec.Common.VariableAccessLib
{
    [Serializable]
    public class VariableDisplayFormat : IDisplayFormatEvents
    {
        private string format;
        [NonSerialized]
        private DisplayFormatChangedEventHandler displayFormatChanged;

        public VariableDisplayFormat(string format = "G6")
        {
            this.format = format;
        }

        /// <summary>A .NET numeric format string, e.g. "F2" or "G6".</summary>
        public string Format
        {
            get => this.format;
            set
            {
                if (this.format != value)
                {
                    this.format = value;
                    this.displayFormatChanged?.Invoke(this.Mode);
                }
            }
        }

        public DisplayFormatMode Mode { get; set; }

        public event DisplayFormatChangedEventHandler DisplayFormatChanged
        {
            add => this.displayFormatChanged += value;
            remove => this.displayFormatChanged -= value;
        }

        public string GetFormattedValue(double value)
        {
            return value.ToString(string.IsNullOrEmpty(this.format) ? "G" : this.format, CultureInfo.CurrentCulture);
        }
    }
}
