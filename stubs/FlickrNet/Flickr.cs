// Stand-in for the FlickrNet library: the client; each call is answered by the stand-in service on a thread-pool thread.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FlickrNet
{
    public class Flickr
    {
        private readonly string apiKey;

        /// <summary>
        /// sharedSecret is ignored here. The library keeps it to sign requests, while this stub
        /// only checks the API key and the token secret.
        /// </summary>
        public Flickr(string apiKey, string sharedSecret)
        {
            this.apiKey = apiKey;
        }

        public string OAuthAccessToken { get; set; }
        public string OAuthAccessTokenSecret { get; set; }

        public void InterestingnessGetListAsync(PhotoSearchExtras extras, int page, int perPage, Action<FlickrResult<PhotoCollection>> callback)
        {
            Send(callback, null, user => FlickrService.Interestingness(page, perPage));
        }

        public void PhotosGetRecentAsync(int page, int perPage, Action<FlickrResult<PhotoCollection>> callback)
        {
            Send(callback, null, user => FlickrService.Recent(page, perPage));
        }

        /// <summary>
        /// Only Tags and PerPage are read, and page 1 is always asked for.
        /// </summary>
        public void PhotosSearchAsync(PhotoSearchOptions options, Action<FlickrResult<PhotoCollection>> callback)
        {
            string tags = options.Tags;
            int perPage = options.PerPage;
            Send(callback, null, user => FlickrService.Search(tags, 1, perPage));
        }

        public void PeopleGetPhotosAsync(string userId, PhotoSearchExtras extras, int page, int perPage, Action<FlickrResult<PhotoCollection>> callback)
        {
            Send(callback, null, user => FlickrService.PeoplePhotos(user, userId, page, perPage));
        }

        public void PeopleGetPhotosOfAsync(string userId, PhotoSearchExtras extras, int page, int perPage, Action<FlickrResult<PhotoCollection>> callback)
        {
            Send(callback, null, user => FlickrService.PhotosOf(userId, page, perPage));
        }

        public void FavoritesGetListAsync(int page, int perPage, Action<FlickrResult<PhotoCollection>> callback)
        {
            Send(callback, "read", user => FlickrService.Favorites(user, page, perPage));
        }

        public void ContactsGetListAsync(Action<FlickrResult<ContactCollection>> callback)
        {
            Send(callback, "read", user => FlickrService.Contacts(user));
        }

        /// <summary>
        /// Of the privacy and content settings, only isPublic reaches the service here; the library
        /// sends the others with the upload.
        /// </summary>
        public void UploadPictureAsync(Stream stream, string fileName, string title, string description, string tags,
            bool isPublic, bool isFamily, bool isFriend, ContentType contentType, SafetyLevel safetyLevel,
            HiddenFromSearch hiddenFromSearch, Action<FlickrResult<string>> callback)
        {
            // Read now: the caller may dispose the stream as soon as this returns.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            byte[] bytes = copy.ToArray();
            Send(callback, "write", user => FlickrService.Upload(user, bytes, fileName, title, description, tags, isPublic));
        }

        public void OAuthGetRequestTokenAsync(string callbackUrl, Action<FlickrResult<OAuthRequestToken>> callback)
        {
            Answer(callback, () => FlickrService.Call(() => FlickrService.RequestToken(callbackUrl)));
        }

        public void OAuthGetAccessTokenAsync(OAuthRequestToken requestToken, string verifier, Action<FlickrResult<OAuthAccessToken>> callback)
        {
            Answer(callback, () => FlickrService.Call(() => FlickrService.AccessToken(requestToken, verifier)));
        }

        // needs: null when the call also works signed out, else the permission the signed-in user must have granted.
        private void Send<T>(Action<FlickrResult<T>> callback, string needs, Func<string, T> call)
        {
            string key = apiKey, token = OAuthAccessToken, secret = OAuthAccessTokenSecret;
            Answer(callback, () => FlickrService.Call(key, token, secret, needs, call));
        }

        /// <summary>How long a web response takes to come back.</summary>
        private const int ResponseMilliseconds = 100;

        private static void Answer<T>(Action<FlickrResult<T>> callback, Func<T> call)
        {
            Task.Delay(ResponseMilliseconds).ContinueWith(_ => ThreadPool.QueueUserWorkItem(delegate
            {
                FlickrResult<T> result = new FlickrResult<T>();
                try
                {
                    result.Result = call();
                }
                catch (Exception e)
                {
                    result.HasError = true;
                    result.ErrorMessage = e.Message;
                }
                callback(result);
            }));
        }
    }
}
