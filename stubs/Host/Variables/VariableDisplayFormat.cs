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
        private DisplayFormatMode mode;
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

        public DisplayFormatMode Mode
        {
            get => this.mode;
            set
            {
                if (this.mode != value)
                {
                    this.mode = value;
                    this.displayFormatChanged?.Invoke(this.mode);
                }
            }
        }

        public event DisplayFormatChangedEventHandler DisplayFormatChanged
        {
            add => this.displayFormatChanged += value;
            remove => this.displayFormatChanged -= value;
        }

        public string GetFormattedValue(double value)
        {
            switch (this.mode)
            {
                case DisplayFormatMode.Hexadecimal:
                    return "0x" + ((long)value).ToString("X", CultureInfo.InvariantCulture);
                case DisplayFormatMode.Binary:
                    return Convert.ToString((long)value, 2);
                default:
                    return value.ToString(string.IsNullOrEmpty(this.format) ? "G" : this.format, CultureInfo.CurrentCulture);
            }
        }
    }
}
