/*
 * Turns a folder-pair sync direction into a pack URI for the matching arrow image in the
 * application's Assets; it works one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using RalleVan.Models;


namespace RalleVan.Common
{
    public sealed class DirectionEnumToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // A null or non-Directions value throws here instead of reaching the null return.
            FolderPairModel.Directions targetDir = (FolderPairModel.Directions)value;

            switch (targetDir)
            {
                case FolderPairModel.Directions.Bidirectional:
                    return new Uri("pack://application:,,,/Assets/Biarrow.png");

                case FolderPairModel.Directions.Left:
                    return new Uri("pack://application:,,,/Assets/Ltarrow.png");

                case FolderPairModel.Directions.Right:
                    return new Uri("pack://application:,,,/Assets/Rtarrow.png");
            }

            // Any other enum value yields null, leaving no image.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // No reverse mapping; returns null.
            return null;
        }
    }
}
