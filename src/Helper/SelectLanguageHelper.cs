/*
 * Stores and reads typed values in the application's isolated-storage settings under caller-chosen
 * keys, such as the language choice, and persists every write at once.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows;





namespace ImageViewer.Helper
{
    public class SelectLanguageHelper
    {
            public static readonly IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;


            public static void AddOrUpdateValue(string key, Object value)
            {
                bool valueChanged = false;

                // If the key exists
                if (settings.Contains(key))
                {
                    // Store the new value
                    settings[key] = value;
                    valueChanged = true;
                }
                // Otherwise create the key.
                else
                {
                    settings.Add(key, value);
                    valueChanged = true;

                }
                if (valueChanged)
                {
                    Save();
                }
            }

            public static T GetValueOrDefault<T>(string key, T defaultValue)
            {
                T value;

                // If the key exists, retrieve the value.
                if (settings.Contains(key))
                {
                    // The cast assumes the stored object is a T, and a value saved as another type
                    // throws InvalidCastException here.
                    value = (T)settings[key];
                }
                // Otherwise, use the default value.
                else
                {
                    // A missing key returns defaultValue without storing it.
                    value = defaultValue;
                }

                return value;
            }

            private static void Save()
            {
                settings.Save();
            }

    }
}
