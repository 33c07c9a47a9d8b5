/*
 * Test helpers that start the app on the phone host and reach the Flickr service directly, so
 * tests can compare what the app shows with what the service returns. FreshStart clears isolated
 * storage and settings, sets the refresh interval, optionally saves an access token got through
 * the request-token, sign-in and access-token steps, and then calls Restart, which resets the
 * public-page view model field and starts a new Phone. Until and Do are extension methods tests
 * use to wait for a condition and to send touch scripts, and Call turns the callback-style Flickr
 * API into a blocking call. Test parallelization is switched off for the whole assembly because
 * these helpers work on static app state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FlickrNet;
using ImageViewer;
using ImageViewer.Common;
using ImageViewer.Helper;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageViewer.Tests
{
    /// <summary>Starts the app on the phone host as a user would, with storage and service of the tests' own.</summary>
    public static class Device
    {
        static Device()
        {
            // Runs once, before Device is first used, so every test in the run sees the same
            // value: a temp path ending in imageviewer-tests- and 32 hex digits from a new Guid.
            Environment.SetEnvironmentVariable("FLICKR_SERVICE_STATE", Path.Combine(Path.GetTempPath(), "imageviewer-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>A phone on which the app was never run, signed in as user when one is named.</summary>
        public static Phone FreshStart(string user = null, int updateInterval = 0)
        {
            // Storage is cleared before the interval and token are written, so they are the only
            // state carried into the new start; a null user saves no token and the app starts
            // signed out.
            ClearStorage();
            AppSetting.CheckUpdateMillisecondSpan = updateInterval;
            if (user != null) IsoAccessToken.Current.SaveData(Token(user));
            return Restart();
        }

        /// <summary>Empties the app's isolated storage and settings.</summary>
        public static void ClearStorage()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Only one level of directories is walked: files in each top-level directory are
                // deleted, then the root files, and the directories themselves are kept.
                foreach (var directory in store.GetDirectoryNames())
                    foreach (var file in store.GetFileNames(directory + "/*")) store.DeleteFile(directory + "/" + file);
                foreach (var file in store.GetFileNames()) store.DeleteFile(file);
            }
            IsolatedStorageSettings.ApplicationSettings.Clear();
        }

        /// <summary>The app started again on the same phone.</summary>
        public static Phone Restart()
        {
            // Reset before starting, so the new phone does not find the view model left in this
            // static field by an earlier phone in the same process.
            ViewModelLocator._PublicPicViewModel = null;
            var phone = new Phone();
            phone.Start();
            return phone;
        }

        /// <summary>
        /// Checks condition first, so a condition already true returns without settling; otherwise
        /// it calls Settle between checks and fails with "timed out" once 15 seconds have passed.
        /// </summary>
        public static void Until(this Phone phone, Func<bool> condition)
        {
            var time = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(time.Elapsed.TotalSeconds < 15, "timed out");
                phone.Settle();
            }
        }

        /// <summary>
        /// Each line of touches is one gesture, e.g. "type txtTags Cat\nkey txtTags Enter" gives
        /// two; the screen is read once after all of them and the test fails if it shows "!
        /// unhandled".
        /// </summary>
        public static string Do(this Phone phone, string touches)
        {
            foreach (var touch in touches.Split('\n')) phone.Touch(touch);
            string screen = phone.Screen();
            Assert.DoesNotContain("! unhandled", screen);
            return screen;
        }

        /// <summary>
        /// Reads N from a "list &lt;name&gt;: N items" line; if no such line is shown the group is
        /// empty and int.Parse throws, so only lists on screen can be counted.
        /// </summary>
        public static int Count(string screen, string list)
        {
            return int.Parse(Regex.Match(screen, "list " + list + ": (\\d+) items").Groups[1].Value);
        }

        /// <summary>
        /// Blocks on a TaskCompletionSource until call invokes its callback, with no timeout; a
        /// second invocation would throw from SetResult.
        /// </summary>
        public static FlickrResult<T> Call<T>(Action<Action<FlickrResult<T>>> call)
        {
            var done = new TaskCompletionSource<FlickrResult<T>>();
            call(result => done.SetResult(result));
            return done.Task.Result;
        }

        public static Flickr Flickr(OAuthAccessToken token = null)
        {
            // With no token both OAuth fields are left null and requests go out unsigned.
            return new Flickr(Configration.Key, Configration.Secret) { OAuthAccessToken = token?.Token, OAuthAccessTokenSecret = token?.TokenSecret };
        }

        /// <summary>An access token got the way the app gets one, approved on the sign-in page.</summary>
        public static OAuthAccessToken Token(string user)
        {
            var flickr = Flickr();
            var request = Call<OAuthRequestToken>(c => flickr.OAuthGetRequestTokenAsync("http://www.flickr.com", c)).Result;
            string callback = SignInPage.Approve("http://m.flickr.com/services/oauth/authorize?oauth_token=" + request.Token, user);
            // "oauth_verifier=" is 15 characters long, so the verifier is everything after it to
            // the end of the redirect URL.
            string verifier = callback.Substring(callback.IndexOf("oauth_verifier=") + 15);
            return Call<OAuthAccessToken>(c => flickr.OAuthGetAccessTokenAsync(request, verifier, c)).Result;
        }

        public static string Upload(string user, string title, string tags)
        {
            // Signs in afresh as user for each upload and returns the id the service gives the new
            // photo; the image stream stays open only while the blocking Call runs.
            using (var image = File.OpenRead(ImageFile()))
                return Call<string>(c => Flickr(Token(user)).UploadPictureAsync(image, "Bean", title, "", tags, true, true, true,
                    ContentType.Photo, SafetyLevel.None, HiddenFromSearch.None, c)).Result;
        }

        public static PhotoCollection Interesting(int page, int perPage)
        {
            // Unsigned interesting list; tests compare the app's lists with the count and order it
            // returns.
            return Call<PhotoCollection>(c => Flickr().InterestingnessGetListAsync(PhotoSearchExtras.All, page, perPage, c)).Result;
        }

        public static string ImageFile()
        {
            // Sorted by path so every call picks the same file from FlickrData/Images; First
            // throws if the folder is empty.
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "FlickrData", "Images")).OrderBy(f => f).First();
        }
    }
}
