/*
 * Builds a Flickr client from the app key and secret, then signs it with the OAuth token and
 * secret read from storage at construction.
 */
using System.Windows;

namespace ImageViewer.Helper
{
    public class FlickrHelper
    {
        public FlickrNet.Flickr flickr = new FlickrNet.Flickr(Configration.Key, Configration.Secret);
        
        public FlickrHelper()
        {
            flickr.OAuthAccessToken = IsoAccessToken.Current.LoadData().Token;
            flickr.OAuthAccessTokenSecret = IsoAccessToken.Current.LoadData().TokenSecret;
        }
    }
}
