/*
 * Value converter for bindings that shows a map element only when a photo has a geographic
 * accuracy recorded.
 */
using System;
using System.Windows;
using System.Windows.Data;
using FlickrNet;

namespace ImageViewer.Common
{
    public class ConvertMapVisiable : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Photo photo = (Photo)value;
            // Any accuracy other than None counts as located, so every named level or region gives
            // Visible.
            if (photo.Accuracy != GeoAccuracy.None)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
