/*
 * Formats a DateTime with the full date and long time pattern of the current culture, not the
 * language argument. The default year-1 value and any non-DateTime input show as an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RalleVan.Common
{
	public sealed class DateTimeToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			try
			{
				DateTime convert = (DateTime)value;
				if (convert.Year == 1)
					return "";
				else
					return (convert.ToString("F"));
			}
			catch
			{
				return "";
			}
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			return null;
		}
	}
}
