/*
 * Maps true to Visible and anything else, including null, to Collapsed; only Visible maps back to
 * true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RalleVan.Common
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Collapsed frees the element's layout space, unlike Hidden.
            return (value is Boolean && ((bool)value== true)) ? (Visibility.Visible) : (Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Hidden also converts back to false.
            return value is Visibility && ((Visibility)value == Visibility.Visible);
        }
    }
}
