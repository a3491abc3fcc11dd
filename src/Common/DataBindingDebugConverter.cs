/*
 * Pass-through binding converter: each conversion breaks into the debugger, then returns the value
 * unchanged either way.
 */
using System;
using System.Windows.Data;
using System.Diagnostics;

namespace RalleVan.Common
{
    public class DataBindingDebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no debugger attached, Debugger.Break may prompt to launch one.
            Debugger.Break();            
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Debugger.Break();            
            return value;
        }
    }
}
