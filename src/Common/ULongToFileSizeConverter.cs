/*
 * Formats a byte count for WPF bindings as a two-decimal number with a binary-scaled suffix. The
 * conversion is one-way, since ConvertBack yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalleVan.Common
{
    public sealed class ULongToFileSizeConverter : IValueConverter
    {
        private const decimal OneKiloByte = 1024;
        private const decimal OneMegaByte = 1024 * OneKiloByte;
        private const decimal OneGigaByte = 1024 * OneMegaByte;

        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            decimal src;
            try
            {
                // Only InvalidCastException becomes an empty string; other conversion exceptions
                // propagate, and a null value converts to 0.
                src = System.Convert.ToDecimal(value);
            }
            catch (InvalidCastException)
            {
                return "";
            }

            if (src == 1)
                return "";

            string suffix;
            // The thresholds are strict, so exactly 1024 stays in bytes, while 1536 becomes 1.5
            // with kB.
            if (src > OneGigaByte)
            {
                src = src / OneGigaByte;
                suffix = "GB";
            }
            else if (src > OneMegaByte)
            {
                src = src / OneMegaByte;
                suffix = "MB";
            }

            else if (src > OneKiloByte)
            {
                src = src / OneKiloByte;
                suffix = "kB";
            }
            else
            {
                suffix = " B";
            }

            // The current culture formats the number, not the language argument, so 1536 shows as
            // 1.50kB where the period is the decimal mark.
            return String.Format("{0:N2}{1}", src, suffix);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return null;
        }
    }
}
