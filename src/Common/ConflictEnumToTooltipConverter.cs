/*
 * Maps a conflict pair's Directions value to localized tooltip text, using the same four cases as
 * the image converter so each icon gets its own tooltip. Each case reads a numbered entry's Text
 * from the current language dictionary at conversion time, and values outside the four cases give
 * null.
 */
using RalleVan.Localization;
using RalleVan.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalleVan.Common
{
	public sealed class ConflictEnumToTooltipConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			switch ((RalleVan.Models.ConflictPairModel.Directions)value)
			{
			case RalleVan.Models.ConflictPairModel.Directions.Newest:
				return LanguageDictionary.Current.Translate<string>("147", "Text");
			case RalleVan.Models.ConflictPairModel.Directions.Left:
				return LanguageDictionary.Current.Translate<string>("148", "Text");
			case RalleVan.Models.ConflictPairModel.Directions.Right:
				return LanguageDictionary.Current.Translate<string>("149", "Text");
			case RalleVan.Models.ConflictPairModel.Directions.Skip:
				return LanguageDictionary.Current.Translate<string>("150", "Text");
			default:
				return null;
			}

		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			return null;
		}

	}
}
