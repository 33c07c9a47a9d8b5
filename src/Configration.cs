/*
 * Supplies the Flickr API key and secret that every Flickr client here is built with, and checks
 * that an OAuth access token has been stored.
 */
using FlickrNet;
using ImageViewer.Helper;
using ImageViewer.Util;

namespace ImageViewer
{
    public static class Configration
    {
        public static string Key
        {
            get
            {
                return "YOUR_FLICKR_API_KEY";
            }
        }

        public static string Secret
        {
            get
            {
                return "YOUR_FLICKR_API_SECRET";
            }
        }

        /// <summary>
        /// 如果验证失败，将会抛出MissTokenException异常
        /// </summary>
        public static void Validate()
        {
            // Only Token is tested, and TokenSecret is not looked at, so callers must be ready to
            // catch MissTokenException.
            OAuthAccessToken token = IsoAccessToken.Current.LoadData();
            if (token.Token == null)
            {
                throw new MissTokenException();
            }
        }
    }
}
