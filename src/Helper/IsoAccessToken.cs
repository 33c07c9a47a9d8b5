/*
 * Holds one shared isolated-storage store for the OAuth access token, kept under a fixed file name
 * and reached through Current.
 */
using FlickrNet;

namespace ImageViewer.Helper
{
    public class IsoAccessToken : SaveIsoStorage<OAuthAccessToken>
    {
        private static IsoAccessToken isoAccessToken = new IsoAccessToken();

        public IsoAccessToken()
            : base("internal_token.dat")
        {

        }

        public static IsoAccessToken Current
        {
            get { return isoAccessToken; }
        }
    }
}
