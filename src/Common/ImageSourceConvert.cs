/*
 * Value converter that wraps an absolute image URL string in a StorageCachedImage for binding.
 */
using System;
using System.Windows.Data;
using ImageViewer.Util;

namespace ImageViewer.Common
{
    public class ImageSourceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The string must be an absolute URI; a relative path throws when the Uri is built.
            return new StorageCachedImage(new Uri((string)value, UriKind.Absolute));

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
