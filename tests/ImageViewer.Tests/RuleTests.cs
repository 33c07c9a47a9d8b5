/*
 * Checks of the rules the app's pages rely on: a stored OAuth token is what lets
 * Configration.Validate pass and what a new FlickrHelper carries, key-value settings give null or
 * a given default until written, and the map converters follow a photo's GeoAccuracy. The tests
 * call the app's static helpers directly and share isolated storage with JobTests, so they clear
 * it themselves before checking defaults.
 */
using System.Linq;
using System.Windows;
using FlickrNet;
using ImageViewer.Common;
using ImageViewer.Helper;
using ImageViewer.Util;
using Xunit;

namespace ImageViewer.Tests
{
    /// <summary>The rules the jobs rest on: the stored token, the settings and the map converters.</summary>
    public class RuleTests
    {
        [Fact]
        public void TokenIsValidOnlyWhileStored()
        {
            // With no token stored the loaded token's Token is null and Validate throws
            // MissTokenException.
            IsoAccessToken.Current.Clear();
            Assert.Null(IsoAccessToken.Current.LoadData().Token);
            Assert.Throws<MissTokenException>(() => Configration.Validate());

            // A token from the real sign-in flow; once saved, Validate passes and a new
            // FlickrHelper carries it.
            var token = Device.Token("sunnyside");
            IsoAccessToken.Current.SaveData(token);
            Configration.Validate();
            Assert.Equal(token.TokenSecret, IsoAccessToken.Current.LoadData().TokenSecret);
            Assert.Equal(token.Token, new FlickrHelper().flickr.OAuthAccessToken);

            // Clearing again makes Validate throw, so it reads storage on each call rather than
            // keeping an earlier result.
            IsoAccessToken.Current.Clear();
            Assert.Throws<MissTokenException>(() => Configration.Validate());
        }

        [Fact]
        public void SettingsGiveDefaultsUntilSet()
        {
            // Cleared first so both keys start absent: Get gives null and GetValueOrDefault the
            // fallback, then each gives the written value.
            Device.ClearStorage();
            Assert.Null(IsolateKeyValue.Get("never-set"));
            IsolateKeyValue.Set("never-set", 5);
            Assert.Equal(5, IsolateKeyValue.Get("never-set"));
            Assert.Equal("fallback", SelectLanguageHelper.GetValueOrDefault("unknown-key", "fallback"));
            SelectLanguageHelper.AddOrUpdateValue("unknown-key", "zh-CN");
            Assert.Equal("zh-CN", SelectLanguageHelper.GetValueOrDefault("unknown-key", "fallback"));
        }

        [Fact]
        public void MapFollowsThePhotosAccuracy()
        {
            var plain = new Photo { Accuracy = GeoAccuracy.None };
            // No accuracy hides the map and gives no centre.
            Assert.Equal(Visibility.Collapsed, new ConvertMapVisiable().Convert(plain, null, null, null));
            Assert.Null(new ConvertMapLocation().Convert(plain, null, null, null));

            var city = new Photo { Accuracy = GeoAccuracy.City, Latitude = 48.85, Longitude = 2.35 };
            Assert.Equal(Visibility.Visible, new ConvertMapVisiable().Convert(city, null, null, null));
            // The centre is the photo's own latitude and longitude, unchanged.
            var centre = (System.Device.Location.GeoCoordinate)new ConvertMapLocation().Convert(city, null, null, null);
            Assert.Equal(48.85, centre.Latitude);
            Assert.Equal(2.35, centre.Longitude);

            var zoom = new ConvertZoomLevel();
            // Expected zoom per accuracy, in order: None 0, World 1, Country 3, Region 6, City 11,
            // Street 16, Level9 9.
            Assert.Equal(new object[] { 0, 1, 3, 6, 11, 16, 9 }, new[]
            {
                GeoAccuracy.None, GeoAccuracy.World, GeoAccuracy.Country, GeoAccuracy.Region, GeoAccuracy.City, GeoAccuracy.Street, GeoAccuracy.Level9
            }.Select(a => zoom.Convert(a, null, null, null)));
        }
    }
}
