/*
 * End-to-end tests that start the app through Device, drive it with touch scripts and read back
 * the screen as text, checking it against what the Flickr service returns for the same query. Most
 * tests begin with FreshStart, so storage, settings and the public-page view model from earlier
 * tests are reset. Screens are matched as plain text: a page starts with "== PageName", lists
 * appear as "list Name: N items", pivot headers as "# title", and images with their size. Tests
 * that change AppSetting.CheckUpdateMillisecondSpan put it back to 0 themselves.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using FlickrNet;
using ImageViewer.Common;
using ImageViewer.Helper;
using ImageViewer.Util;
using ImageViewer.ViewModel;
using Microsoft.Phone.Controls;
using Xunit;

namespace ImageViewer.Tests
{
    /// <summary>Each job of the app, driven from the phone host with the user's touches.</summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsInterestingPhotosAndTheTile()
        {
            var phone = Device.FreshStart();
            string screen = phone.Screen();
            // The same first page of 40 the start page is expected to show, in the same order.
            var interesting = Device.Interesting(1, 40);
            Assert.StartsWith("== PublicPicPage [NotIsLoading]", screen);
            Assert.DoesNotContain("Please wait...", screen);
            Assert.Equal(interesting.Count, Device.Count(screen, "ListPictureBox"));
            Assert.True(screen.IndexOf(interesting[0].Title) < screen.IndexOf(interesting[1].Title));
            // The tile is expected to carry the second photo's thumbnail URL, not the first's.
            Assert.Contains("tile: Live Tile Flickr " + interesting[1].ThumbnailUrl, screen);
        }

        [Fact]
        public void SignedInStartLandsOnTheSignedInPage()
        {
            Assert.StartsWith("== PicturePage", Device.FreshStart("urbanfox").Screen());
        }

        [Fact]
        public void RefreshInsertsNewPhotosAtTheTopAndRepeats()
        {
            // A 500 ms interval lets refreshes show up well inside Until's 15-second limit.
            var phone = Device.FreshStart(updateInterval: 500);
            // The public page's view model is read directly so the test can watch Pictures grow
            // without reading the screen.
            var pictures = ((PublicPicViewModel)((PhoneApplicationPage)phone.App.RootFrame.Content).DataContext).Pictures;
            int before = pictures.Count;
            // Uploaded by another user; the refresh must put it at index 0 and add exactly one
            // item.
            string id = Device.Upload("wanderpix", "Fresh upload", "fresh");
            phone.Until(() => pictures.Count > before);
            Assert.Equal(id, pictures[0].PhotoId);
            Assert.Equal(before + 1, pictures.Count);

            // Left for the settings page, the public page stops refreshing; back on it, it refreshes again.
            phone.Touch("tap SettingImage");
            string later = Device.Upload("wanderpix", "Later upload", "later");
            // 1500 ms is three 500 ms intervals, time enough for a refresh had the page kept
            // refreshing, so the count must still be before + 1.
            System.Threading.Thread.Sleep(1500);
            phone.Settle();
            Assert.Equal(before + 1, pictures.Count);
            phone.Touch("back");
            phone.Until(() => pictures.Count > before + 1);
            // Reset before the last assert so the short interval is undone even if that assert
            // fails.
            AppSetting.CheckUpdateMillisecondSpan = 0;
            Assert.Equal(later, pictures[0].PhotoId);
        }

        [Fact]
        public void ScrollingToTheEndLoadsTheNextPage()
        {
            var phone = Device.FreshStart();
            int before = Device.Count(phone.Screen(), "ListPictureBox");
            string screen = phone.Do("scroll ListPictureBox");
            // Scrolling to the end must add exactly the service's page 2 at 20 per page and leave
            // no add-more progress bar.
            Assert.Equal(before + Device.Interesting(2, 20).Count, Device.Count(screen, "ListPictureBox"));
            Assert.DoesNotContain("progress loadingProgressBarAdd", screen);
        }

        [Fact]
        public void RecentListShowsNewestFirst()
        {
            // Fetched before the app starts; the second pivot is expected to show the same count
            // and the same order.
            var recent = Device.Call<PhotoCollection>(c => Device.Flickr().PhotosGetRecentAsync(1, 30, c)).Result;
            string screen = Device.FreshStart().Do("select MainPivot 1");
            Assert.Contains("# recent", screen);
            Assert.Equal(recent.Count, Device.Count(screen, "ListRecentBox"));
            Assert.True(screen.IndexOf(recent[0].Title) < screen.IndexOf(recent[1].Title));
        }

        [Fact]
        public void SearchByTagShowsCountAndPhotosOrTheError()
        {
            var phone = Device.FreshStart();
            // The tag is typed as "Cat" yet compared with a search for "cat"; the count line shows
            // the service's Total, while the list holds only the returned page of 40.
            string screen = phone.Do("type txtTags Cat\nkey txtTags Enter");
            var cats = Device.Call<PhotoCollection>(c => Device.Flickr().PhotosSearchAsync(new PhotoSearchOptions { Tags = "cat", PerPage = 40 }, c)).Result;
            Assert.StartsWith("== SearchByTagPage", screen);
            Assert.Contains("Result \n" + cats.Total + "\n", screen);
            Assert.Equal(cats.Count, Device.Count(screen, "ListPhotosBoxs"));
            Assert.DoesNotContain("Type a tag", screen);

            // The text after "type txtTags " is empty, so the search runs with no tag and the page
            // shows the prompt and no result list.
            screen = phone.Do("back\ntype txtTags \nkey txtTags Enter");
            Assert.Contains("Type a tag to search for photos.", screen);
            Assert.DoesNotContain("list ListPhotosBoxs", screen);

            // A view model made outside any page, with no tag set, still has no photos once the
            // phone settles.
            var model = new SearchByTagPageViewModel();
            model.GetSearchResult();
            phone.Settle();
            Assert.Empty(model.Photos);
        }

        [Fact]
        public void DetailShowsImageTagsAndMapOnlyForGeotaggedPhotos()
        {
            var phone = Device.FreshStart();
            var interesting = Device.Interesting(1, 40);
            // First photo with street accuracy and first with none; FindIndex gives -1 if page 1
            // holds no such photo, so the test needs both kinds there.
            int geotagged = interesting.ToList().FindIndex(p => p.Accuracy == GeoAccuracy.Street);
            int plain = interesting.ToList().FindIndex(p => p.Accuracy == GeoAccuracy.None);

            string screen = phone.Do("select ListPictureBox " + geotagged);
            var photo = interesting[geotagged];
            Assert.StartsWith("== PhotoDetailPage\n" + photo.Title, screen);
            Assert.Contains("image imSmallUrl: " + photo.SmallUrl + " 8x8", screen);
            Assert.DoesNotContain("imThumbnail", screen);
            Assert.DoesNotContain("progress", screen);
            // The tag list's count and first item come from the photo as the service returned it.
            Assert.Contains("list ListTagBox: " + photo.Tags.Count + " items\n  - " + photo.Tags[0], screen);
            // Street accuracy gives zoom 16, the value RuleTests checks ConvertZoomLevel for.
            Assert.Contains("map map1: centre " + new System.Device.Location.GeoCoordinate(photo.Latitude, photo.Longitude) + " zoom 16", screen);

            screen = phone.Do("back\nselect ListPictureBox " + plain);
            Assert.Contains(interesting[plain].Title, screen);
            Assert.DoesNotContain("map map1", screen);
        }

        [Fact]
        public void TappingTheMapOpensTheBigMap()
        {
            var phone = Device.FreshStart();
            // City accuracy; the big map shows zoom 11 and must repeat the whole map1 line of the
            // detail page.
            int geotagged = Device.Interesting(1, 40).ToList().FindIndex(p => p.Accuracy == GeoAccuracy.City);
            string detail = phone.Do("select ListPictureBox " + geotagged);
            string map = phone.Do("tap map1");
            Assert.StartsWith("== BigMapPage", map);
            Assert.Contains("zoom 11", map);
            Assert.Contains(detail.Split('\n').First(l => l.StartsWith("map map1")), map);
        }

        [Fact]
        public void ViewerShowsTheListAndFollowsPinchAndTilt()
        {
            var phone = Device.FreshStart();
            int count = Device.Count(phone.Screen(), "ListPictureBox");
            string screen = phone.Do("select ListPictureBox 2\ntap imSmallUrl");
            Assert.StartsWith("== OriginalPicPage", screen);
            // Opened from the third photo, the viewer pivot holds the whole start list with
            // selection 0.
            Assert.Contains("pivot MainPovit: " + count + " items, selected 0", screen);
            screen = phone.Do("pinch OriginalImage 1.5\ntilt -0.5");
            // Pinch factor 1.5 shows as scale 1.5, and a tilt of -0.5 as rotation -50.
            Assert.Contains("image OriginalImage: 8x8 scale 1.5 rotation -50", screen);
            Assert.Contains("selected 1", phone.Do("select MainPovit 1"));
        }

        [Fact]
        public void SignInStoresTheTokenAndOpensTheSignedInPage()
        {
            var phone = Device.FreshStart();
            string screen = phone.Do("tap SignInLink");
            // The login browser opens the mobile authorize URL with a request token appended; the
            // signin touch then approves it as the named user.
            Assert.Contains("browser loginBrowser: http://m.flickr.com/services/oauth/authorize?oauth_token=", screen);
            screen = phone.Do("signin catlady42");
            Assert.StartsWith("== PicturePage", screen);
            // catlady42 is expected to be stored with user id 10003@N01.
            Assert.Equal("10003@N01", IsoAccessToken.Current.LoadData().UserId);
        }

        [Fact]
        public void FailedSignInKeepsTheAppSignedOut()
        {
            var phone = Device.FreshStart();
            phone.Touch("tap SignInLink");
            var page = (PhoneApplicationPage)phone.App.RootFrame.Content;
            // The browser lies inside the element named logionBrowser1, so it is found in two
            // steps.
            var browser = (WebBrowser)((FrameworkElement)page.FindName("logionBrowser1")).FindName("loginBrowser");
            // Approved twice on Flickr: the first redirect's verifier no longer holds.
            string stale = SignInPage.Approve(browser.Source.ToString(), "catlady42");
            SignInPage.Approve(browser.Source.ToString(), "catlady42");
            // Loading the first, stale redirect must leave the app on the login page.
            browser.Navigate(new Uri(stale));
            phone.Settle();
            Assert.StartsWith("== LoginPage", phone.Screen());
            phone.Touch("quit");
            // After quitting, a restart lands on the public page, so the failed sign-in stored no
            // token.
            Assert.StartsWith("== PublicPicPage", Device.Restart().Screen());
        }

        [Fact]
        public void SignedInPageShowsTheUsersListsWithTotals()
        {
            var phone = Device.FreshStart("sunnyside");
            var token = IsoAccessToken.Current.LoadData();
            // Fetched 4 per page, the same page size the signed-in lists show.
            var mine = Device.Call<PhotoCollection>(c => Device.Flickr().PeopleGetPhotosAsync(token.UserId, PhotoSearchExtras.All, 1, 4, c)).Result;
            string screen = phone.Screen();
            Assert.Contains("# My Photos\n" + mine.Total + "\nlist ListMyPhotosBox: " + mine.Count + " items", screen);
            // Favourites 4, photos-of 7 with 4 shown and 3 contacts are fixed numbers for
            // sunnyside; the interesting pivot shows one page of 20.
            Assert.Contains("# My Favourite\n4\nlist ListFavouritesBox: 4 items", phone.Do("select MainPivot 1"));
            Assert.Contains("# photos of you\n7\nlist ListPhotosOfBox: 4 items", phone.Do("select MainPivot 2"));
            Assert.Contains("list ListInterestingBox: " + Device.Interesting(1, 20).Count + " items", phone.Do("select MainPivot 3"));
            Assert.Contains("# contacts\n3\nlist ListContactsBox: 3 items\n  - urbanfox\n  - catlady42\n  - wanderpix", phone.Do("select MainPivot 4"));

            // A token Flickr no longer honours (access revoked): the lists stay empty.
            phone.Touch("quit");
            IsoAccessToken.Current.SaveData(new OAuthAccessToken { Token = "revoked", TokenSecret = token.TokenSecret, UserId = token.UserId });
            screen = Device.Restart().Screen();
            // With the revoked token the total reads 0 and no unhandled error reaches the screen.
            Assert.Contains("# My Photos\n0\nlist ListMyPhotosBox: 0 items", screen);
            Assert.DoesNotContain("! unhandled", screen);
        }

        [Fact]
        public void UploadSendsTheChosenPhotoWithItsDetails()
        {
            var phone = Device.FreshStart("wanderpix");
            // appbar 0 opens the picker and choose hands it the test image, which the page shows
            // at 8x8.
            string screen = phone.Do("tap UploadImage\nappbar 0\nchoose " + Device.ImageFile());
            Assert.Contains("image UploadImage: 8x8", screen);
            // appbar 1 sends the upload with the typed title, description and tags; success shows
            // the message text and no progress bar.
            screen = phone.Do("type txtTitle Harbour at dawn\ntype txtDescription Boats\ntype txtTags dawn boats\nappbar 1");
            Assert.Contains("message: 图片上传成功！", screen);
            Assert.DoesNotContain("progress", screen);

            var found = Device.Call<PhotoCollection>(c => Device.Flickr().PhotosSearchAsync(new PhotoSearchOptions { Tags = "dawn", PerPage = 30 }, c)).Result;
            // Tag dawn must find this one photo only, so no other upload in the run may use it.
            Assert.Equal(new[] { "Harbour at dawn" }, found.Select(p => p.Title));
            phone.Touch("quit");
            // After a restart the signed-in page is expected to list the new photo.
            Assert.Contains("Harbour at dawn", Device.Restart().Screen());
        }

        [Fact]
        public void SettingsStoreLanguageAndIntervalAndSignOut()
        {
            var phone = Device.FreshStart("urbanfox");
            // Before any change the stored language is es-US while the settings page shows English
            // checked.
            Assert.Equal("es-US", SelectLanguageHelper.GetValueOrDefault("language", ""));
            string screen = phone.Do("tap SettingImage");
            Assert.Contains("(x) radioButtonEn: English", screen);
            // Checking the Chinese button stores zh-CN, and item 1 of the four intervals stores
            // 30000 ms.
            screen = phone.Do("check radioButtonCh\nselect listCheckData 1");
            Assert.Contains("list listCheckData: 4 items, selected 1", screen);
            Assert.Equal("zh-CN", SelectLanguageHelper.GetValueOrDefault("language", ""));
            Assert.Equal(30000, AppSetting.CheckUpdateMillisecondSpan);
            AppSetting.CheckUpdateMillisecondSpan = 0;

            screen = phone.Do("check LoginToggle");
            Assert.StartsWith("== PublicPicPage", screen);
            // Turning the login toggle signs out: the app goes to the public page and the stored
            // token has no value.
            Assert.Null(IsoAccessToken.Current.LoadData().Token);

            // Back on the settings page, the list shows the stored interval again and is not written.
            Assert.Contains("list listCheckData: 4 items, selected 0", phone.Do("back"));
            // Still the 0 set above, not the 30000 the list once wrote.
            Assert.Equal(0, AppSetting.CheckUpdateMillisecondSpan);

            phone.Touch("quit");
            screen = Device.Restart().Screen();
            // After a restart the Chinese language chosen above is in effect, seen in the sign-in
            // label and the pivot header.
            Assert.Contains("button SignInLink: 登录", screen);
            Assert.Contains("# 公共照片", screen);
        }

        [Fact]
        public void ThumbnailsAreDownloadedOnceThenReadFromTheCache()
        {
            var phone = Device.FreshStart();
            // A uniquely named copy, so no cache entry can exist yet for its URI.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.Copy(Device.ImageFile(), file);
            // The converter returns an image that loads in the background; Until waits for its
            // width of 8.
            var first = (StorageCachedImage)new ImageSourceConvert().Convert(new Uri(file).AbsoluteUri, null, null, null);
            phone.Until(() => first.PixelWidth == 8);

            File.Delete(file);
            // The source file is gone, yet a new image for the same URI has width 8 at once, so it
            // came from the cache.
            var second = new StorageCachedImage(new Uri(file));
            Assert.Equal(8, second.PixelWidth);
        }

        [Fact]
        public void ConvertPictureTurnsOnlyGifPathsIntoImages()
        {
            var image = (ImageTools.ExtendedImage)new ConvertPicture().Convert("/Images/loading.gif", null, null, null);
            Assert.Equal("/Images/loading.gif", image.UriSource.OriginalString);
            // A .gif path becomes an ExtendedImage with that path as its source; any other path
            // comes back unchanged as the same string.
            Assert.Equal("/Images/012.jpg", new ConvertPicture().Convert("/Images/012.jpg", null, null, null));
        }
    }
}
