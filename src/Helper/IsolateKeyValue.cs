/*
 * Static wrapper over the application's isolated-storage settings that writes and reads values by
 * key.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;

namespace ImageViewer.Helper
{
    public class IsolateKeyValue
    {
        static readonly IsolatedStorageSettings Setting = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Overwrites an existing key or adds a new one; any exception is swallowed, so a failed
        /// write is silent.
        /// </summary>
        public static void Set(string flag, object val)
        {
            try
            {
                if (Setting.Contains(flag))
                {
                    Setting[flag] = val;
                }
                else
                {
                    Setting.Add(flag, val);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null for a missing key and also adds that key with a null value, so later
        /// Contains checks find it.
        /// </summary>
        public static object Get(string flag)
        {
            try
            {
                if (Setting.Contains(flag))
                {
                    return Setting[flag];
                }
                else
                {
                    Setting.Add(flag, null);
                    return null;
                }
            }
            catch
            {
                Setting.Add(flag, null);
                return null;
            }

        }
    }
}
