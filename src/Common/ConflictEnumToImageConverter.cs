/*
 * Maps a conflict pair's Directions value to a pack URI for one of four bundled images, for
 * one-way bindings. Any other enum value gives null, so no image shows. A null or non-Directions
 * value makes the unboxing cast throw.
 */
using RalleVan.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalleVan.Common
{
	public sealed class ConflictEnumToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			switch ((RalleVan.Models.ConflictPairModel.Directions)value)
			{
			case RalleVan.Models.ConflictPairModel.Directions.Newest:
				return new Uri("pack://application:,,,/Assets/BiarrowB.png");
			case RalleVan.Models.ConflictPairModel.Directions.Left:
				return new Uri("pack://application:,,,/Assets/LtarrowB.png");
			case RalleVan.Models.ConflictPairModel.Directions.Right:
				return new Uri("pack://application:,,,/Assets/RtarrowB.png");
			case RalleVan.Models.ConflictPairModel.Directions.Skip:
				return new Uri("pack://application:,,,/Assets/SkipB.png");
			default:
				return null;
			}

		}
		/// <summary>
		/// One-way only: always returns null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			return null;
		}

	}
}
