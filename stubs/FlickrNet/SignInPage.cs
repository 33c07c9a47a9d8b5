// Stand-in for Flickr's sign-in web page in the phone's browser: a user approves the app's request token there.
using System;

namespace FlickrNet
{
    public static class SignInPage
    {
        // userName signs in and approves the page's oauth_token; returns the address the browser is
        // then sent to. Throws when the page refuses.
        public static string Approve(string authorizeUrl, string userName)
        {
            string token = null;
            foreach (string pair in new Uri(authorizeUrl).Query.TrimStart('?').Split('&'))
            {
                if (pair.StartsWith("oauth_token="))
                {
                    token = pair.Substring("oauth_token=".Length);
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentException("The Flickr sign-in page needs an oauth_token in its address: " + authorizeUrl);
            }
            return FlickrService.Call(() => FlickrService.Approve(token, userName));
        }
    }
}
