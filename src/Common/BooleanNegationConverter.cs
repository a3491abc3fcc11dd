/*
 * Inverts a boolean both ways, so a binding can show and write back the opposite of a flag.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RalleVan.Common
{
    public sealed class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Null or non-Boolean input counts as false and yields true.
            return !(value is Boolean && ((Boolean)value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            return !(value is Boolean && ((Boolean)value));
        }
    }
}
