/*
 * Value converter that turns an image path string into a bindable source: paths ending in .gif are
 * wrapped in an ImageTools ExtendedImage, and other paths are passed through unchanged.
 */
using System;
using System.Windows.Resources;
using System.Windows.Data;
using System.Windows;
using ImageViewer.Util;
using System.Windows.Controls;
using Microsoft.Phone.Info;
using ImageTools;
using ImageTools.IO.Png;
using ImageTools.IO.Jpeg;
using ImageTools.IO.Gif;
using ImageTools.IO.Bmp;
using ImageTools.IO;

namespace ImageViewer.Common
{
    public class ConvertPicture : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valueString = (string)value;
            // The value must be a string of at least four characters; the check is case-sensitive,
            // so "/a.GIF" takes the pass-through branch.
            if (valueString.Substring(valueString.Length - 4, 4) == ".gif")
            {
                // Decoders are registered on every GIF conversion, before the image is created, so
                // ImageTools has them available when the image loads its file.
                Decoders.AddDecoder<PngDecoder>();
                Decoders.AddDecoder<JpegDecoder>();
                Decoders.AddDecoder<GifDecoder>();
                Decoders.AddDecoder<BmpDecoder>();
                ExtendedImage image = new ExtendedImage();
                image.UriSource = new Uri(valueString, UriKind.Relative);
                return image;
            }
            else
            {
                // Other paths are returned as the string itself, leaving the binding target to
                // convert it.
                return valueString;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
