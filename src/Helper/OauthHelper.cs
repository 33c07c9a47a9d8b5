/*
 * Parses an ampersand-separated query string into a dictionary of URL-decoded values.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace ImageViewer.Helper
{
    internal static class OauthHelper
    {
        internal static Dictionary<string, string> GetQueryParameters(string response)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Only '?' is removed from keys, so for a full URL the first key keeps the text before
            // it: "x?a=1&b=2" yields the keys "xa" and "b".
            string[] pairs = response.Split('&');
            foreach (string pair in pairs)
            {
                if (pair.Contains("="))
                {
                    string[] keyValue = pair.Split('=');
                    if (keyValue[0].Contains("?"))
                    {
                        keyValue[0] = keyValue[0].Replace("?", "");
                    }
                    // Only the text between the first and second '=' becomes the value; a repeated
                    // key throws on Add.
                    parameters.Add(keyValue[0], HttpUtility.UrlDecode(keyValue[1]));
                }
            }
            return parameters;
        }
    }
}
