/*
 * Converts a bound FlickrNet Photo into a GeoCoordinate for a map binding; it is one-way only, as
 * ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Device.Location;
using FlickrNet;

namespace ImageViewer.Common
{
    public class ConvertMapLocation : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Photo throws on this cast, and a null value fails on the
            // Accuracy read below.
            Photo photo=(Photo)value;

            
            if (photo.Accuracy!=FlickrNet.GeoAccuracy.None)
            {
                return new GeoCoordinate(photo.Latitude, photo.Longitude);
            }
            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
