/*
 * Fetches interesting Flickr photos into a shared static collection and puts the second one on the
 * app's first live tile. CreateLiveTiles replaces Pictures with an empty collection.
 * GetLatestPhoto then requests a page of two photos with an unauthenticated client, appends them
 * on the UI dispatcher and afterwards runs the callback that updates the tile. Pictures must be
 * non-null before GetLatestPhoto runs.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Phone.Shell;
using System.Windows.Threading;

namespace ImageViewer.Helper
{
    public class LatestPhotoInLiveTitle
    {
        public LatestPhotoInLiveTitle()
        { }

        static FlickrNet.Flickr flickr = new FlickrNet.Flickr(Configration.Key, Configration.Secret);

        private static ObservableCollection<FlickrNet.Photo> pictures;
        public static ObservableCollection<FlickrNet.Photo> Pictures
        {
            get
            {
                return pictures;
            }
            set
            {
                pictures = value;
            }


        }
        public static void CreateLiveTiles()
        {
            Pictures = new ObservableCollection<FlickrNet.Photo>();
            GetLatestPhoto(() =>
            {
                ShellTile tile = ShellTile.ActiveTiles.First();
                if (tile != null)
                {
                    var td = new StandardTileData
                    {
                        Title = "Live Tile Flickr",
                        BackgroundImage = new Uri(Pictures[1].ThumbnailUrl, UriKind.Absolute),
                        BackBackgroundImage = new Uri(Pictures[1].ThumbnailUrl, UriKind.Absolute),
                        BackTitle = "Back Title",
                        BackContent = "Live Tile Flickr Back Title"
                    };

                    tile.Update(td);
                }
            });
        }

        public static void GetLatestPhoto(Action action)
        {
            flickr.InterestingnessGetListAsync(
                FlickrNet.PhotoSearchExtras.All,
                1,
                2,
                callback =>
                {
                    // On error nothing is added and the callback is not run, so the tile is not
                    // updated.
                    if (callback.HasError)
                    {
                    }
                    else
                    {
                        
                        // The adds and the callback both run on the UI dispatcher, so the callback
                        // sees every result and may update the tile.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var item in callback.Result)
                            {
                                Pictures.Add(item);
                            }

                            if (action != null)
                            {
                                action();
                            }

                        });
                    }
                });
        }
    }
}
