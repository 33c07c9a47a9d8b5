/*
 * Value converter that maps a photo's geographic accuracy to an integer zoom level for a map
 * binding. Numbered levels map to their own number, and the named accuracies take fixed places
 * among them. Converting back throws, so it suits one-way bindings only.
 */
using System;
using FlickrNet;
using System.Windows.Data;

namespace ImageViewer.Common
{
    public class ConvertZoomLevel : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed GeoAccuracy; any other type fails the cast.
            GeoAccuracy ga = (GeoAccuracy)value;
            // Named accuracies slot into the numeric scale: World 1, Country 3, Region 6, City 11,
            // Street 16. For example, a City photo binds a zoom of 11, between Level10 and
            // Level12.
            switch (ga)
            {
                case GeoAccuracy.None:
                    {
                        return 0;
                    }
                case GeoAccuracy.Level2:
                    {
                        return 2;
                    }
                case GeoAccuracy.Level4:
                    {
                        return 4;
                    }
                case GeoAccuracy.Level5:
                    {
                        return 5;
                    }
                case GeoAccuracy.Level7:
                    {
                        return 7;
                    }

                case GeoAccuracy.Level8:
                    {
                        return 8;
                    }
                case GeoAccuracy.Level9:
                    {
                        return 9;
                    }
                // Case order does not matter; each level returns its own number wherever it sits
                // in the switch.
                case GeoAccuracy.Level15:
                    {
                        return 15;
                    }
                case GeoAccuracy.Level14:
                    {
                        return 14;
                    }
                case GeoAccuracy.Level10:
                    {
                        return 10;
                    }
                case GeoAccuracy.Level12:
                    {
                        return 12;
                    }
                case GeoAccuracy.Level13:
                    {
                        return 13;
                    }
                case GeoAccuracy.Region:
                    {
                        return 6;
                    }
                case GeoAccuracy.City:
                    {
                        return 11;
                    }
                case GeoAccuracy.Country:
                    {
                        return 3;
                    }
                case GeoAccuracy.Street:
                    {
                        return 16;
                    }
                case GeoAccuracy.World:
                    {
                        return 1;
                    }
                // Any enum value without a case here falls back to 0, the same as None.
                default:
                    {
                        return 0;
                    }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
