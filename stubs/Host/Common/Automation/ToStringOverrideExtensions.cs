// Stand-in for the host framework: number-to-text conversion used for displayed values.
using System;
using System.Globalization;

namespace torneTec.Common.Automation
{
    public static class ToStringOverrideExtensions
    {
        /// <summary>Text of a number in the current culture; "R" keeps every significant digit.</summary>
        public static string ToStringOverride(this double value)
        {
            return value.ToString("R", CultureInfo.CurrentCulture);
        }

        public static string ToStringOverride(this double value, IFormatProvider provider)
        {
            return value.ToString("R", provider);
        }

        public static string ToStringOverride(this object value)
        {
            if (value is double d)
            {
                return d.ToStringOverride();
            }
            if (value is float f)
            {
                return ((double)f).ToStringOverride();
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
