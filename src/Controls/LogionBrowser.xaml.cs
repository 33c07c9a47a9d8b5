/*
 * Hosts a browser control that runs the Flickr OAuth sign-in. Logion fetches a request token and
 * points the browser at the authorize page. When the browser then tries to load the callback
 * address, the Navigating handler stops it, reads the verifier from the query, exchanges it for an
 * access token, stores that token and hands the result to the saved action. Both callbacks go
 * through the dispatcher before touching the browser or the action.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using FlickrNet;
using System.Collections.Generic;
using ImageViewer.Helper;
using System;
using System.Windows;

namespace ImageViewer.Controls
{
    public partial class LogionBrowser : UserControl
    {
        /// <summary>
        /// Shared by both steps, so the request token from Logion is exchanged with the same
        /// client.
        /// </summary>
        private Flickr flickr = new Flickr(Configration.Key, Configration.Secret);
        /// <summary>
        /// Filled only once the request-token call returns; the exchange in loginBrowser_Navigating
        /// reads it.
        /// </summary>
        private OAuthRequestToken oAuthRequestToken = null;
        private const string callbackurl = "http://www.flickr.com";
        #region 
        /// <summary>
        /// 登录result
        /// </summary>
        private Action<FlickrResult<OAuthAccessToken>> action = null;
        #endregion

        public LogionBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// First gets a request token, then opens the authorize page. action receives the
        /// access-token result, or the request token's error when that call fails.
        /// </summary>
        public void Logion(Action<FlickrResult<OAuthAccessToken>> action)
        {
            this.action = action;
            flickr.OAuthGetRequestTokenAsync(callbackurl, callBack =>
            {
                oAuthRequestToken = callBack.Result;
                Dispatcher.BeginInvoke(() =>
                {
                    if (callBack.HasError)
                    {
                        if (this.action != null)
                        {
                            this.action(new FlickrResult<OAuthAccessToken> { HasError = true, ErrorMessage = callBack.ErrorMessage });
                        }
                        return;
                    }
                    loginBrowser.Navigate(new Uri(string.Format("http://m.flickr.com/services/oauth/authorize?oauth_token={0}", oAuthRequestToken.Token)));
                });
            });
        }

       

        private void loginBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            // Any navigation starting with the callback address is cancelled, so that page never
            // loads; the query must carry oauth_verifier or the dictionary lookup throws.
            if (e.Uri.ToString().StartsWith(callbackurl))
            {
                e.Cancel = true;
                Dictionary<string, string> dico = OauthHelper.GetQueryParameters(e.Uri.ToString());
                flickr.OAuthGetAccessTokenAsync(oAuthRequestToken, dico["oauth_verifier"], callback =>
                {
                    // Saved before action runs, so the callback can read the stored token; a failed
                    // exchange keeps the token stored before.
                    if (!callback.HasError)
                        IsoAccessToken.Current.SaveData(callback.Result);
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (this.action != null)
                        {
                            this.action(callback);
                        }
                    });
                });
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Copies the control's own Width and Height properties, not the new size in the event
            // arguments.
            loginBrowser.Width = this.Width;
            loginBrowser.Height = this.Height;
        }
    }
}
