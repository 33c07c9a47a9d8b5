/*
 * Maps an image URI to a cache file name, then either decodes the cached bytes in the constructor
 * or starts an asynchronous download. When the download completes, the bytes are written to the
 * cache and set as the source on the UI thread. A failed download leaves the image without a
 * source and caches nothing.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ImageViewer.Util
{
    /// <summary>
    /// An image for a URI that is read from the isolated-storage cache when it is there, else
    /// downloaded once, cached, then shown.
    /// </summary>
    public class StorageCachedImage : BitmapSource
    {
        private const string CacheFolder = "ImageCache";
        private readonly Uri uriSource;
        private readonly string filePath;

        public StorageCachedImage(Uri uriSource)
        {
            this.uriSource = uriSource;
            filePath = Path.Combine(CacheFolder, uriSource.AbsolutePath.TrimStart('/').Replace('/', '_'));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(filePath))
                {
                    using (var stream = store.OpenFile(filePath, FileMode.Open, FileAccess.Read))
                    {
                        SetSource(stream);
                    }
                    return;
                }
            }
            DownloadImage();
        }

        private void DownloadImage()
        {
            var client = new WebClient();
            client.OpenReadCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    return;
                }
                var data = new MemoryStream();
                // The response is copied into memory on the completion thread, so one buffer can
                // be written to the cache and then decoded.
                e.Result.CopyTo(data);
                // Cached and shown on the UI thread, where every read of the cache happens too.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // CreateDirectory runs on every download; an existing folder is left as it
                        // is.
                        store.CreateDirectory(CacheFolder);
                        using (var file = store.CreateFile(filePath))
                        {
                            data.WriteTo(file);
                        }
                    }
                    // CopyTo left the position at the end. WriteTo writes the whole buffer
                    // regardless of position, but decoding reads from the current position, so the
                    // stream is rewound first.
                    data.Position = 0;
                    SetSource(data);
                });
            };
            client.OpenReadAsync(uriSource);
        }
    }
}
