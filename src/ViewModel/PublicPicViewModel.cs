/*
 * Feeds the public browsing pages from FlickrNet: a paged interesting-photos list, tag search
 * results and recent photos, each filled by an asynchronous request whose results are added on the
 * UI dispatcher. Callers pass an action that runs after each request, including on error. AddToPic
 * loads or refreshes the first page and AddNextToPic appends later pages, sharing pageCount and
 * picturesLoaded.
 */
using ImageViewer.Model;
using System;
using FlickrNet;
using ImageViewer.Helper;
using System.Windows;
using System.Collections.ObjectModel;

namespace ImageViewer.ViewModel
{
    public class PublicPicViewModel : BaseViewModel
    {
        /// <summary>
        /// Built from key and secret only, with no OAuth token set; search and recent lists use a
        /// fresh FlickrHelper instead.
        /// </summary>
        private Flickr flickr = new Flickr(Configration.Key, Configration.Secret);
        private ObservableCollection<FlickrNet.Photo> pictures;
        private ObservableCollection<FlickrNet.Photo> searchPhotos;
        private ObservableCollection<FlickrNet.Photo> recentPhotos;

        public ObservableCollection<FlickrNet.Photo> Pictures
        {
            get { return pictures; }
            set { pictures = value; }
        }

        public ObservableCollection<Photo> SearchPhotos
        {
            get { return searchPhotos; }
            set { searchPhotos = value; }
        }

        
        public ObservableCollection<Photo> RecentPhotos
        {
            get { return recentPhotos; }
            set { recentPhotos = value; }
        }

        /// <summary>
        /// pageCount counts pages for AddNextToPic, starting at 1; AddToPic always requests page 1
        /// and leaves it unchanged.
        /// </summary>
        int pageCount = 1;
        /// <summary>
        /// Set by the first successful AddToPic, so later calls merge new photos at the top instead
        /// of appending.
        /// </summary>
        bool picturesLoaded = false;

        Pictures pics = new Pictures();

        /// <summary>
        /// Tags is the search text that GetSearchResult reads when it builds its options.
        /// </summary>
        private string _Tags=string.Empty;

        public string Tags
        {
            get { return _Tags; }
            set 
            {
                if (_Tags!=value)
                {
                    _Tags = value;
                    NotifyPropertyChanged("Tags");
                }
            }
        }
        public PublicPicViewModel()
        {
            Pictures = new ObservableCollection<FlickrNet.Photo>();
            SearchPhotos = new ObservableCollection<Photo>();
            RecentPhotos = new ObservableCollection<Photo>();
        }

        public void AddNextToPic(System.Action action)
        {
            // Incremented before the request, so the first call asks for page 2; a failed page is
            // not retried, as the next call moves on.
            pageCount++;
            flickr.InterestingnessGetListAsync(PhotoSearchExtras.All, pageCount, 20, callback =>
            {
                // Both outcomes run on the dispatcher, so the action always runs on the UI thread
                // here, after any new photos were added.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {

                    if (callback.HasError)
                    {
                        if (action != null)
                        {
                            action();
                        }
                    }
                    else
                    {
                        lock (Pictures)
                        {
                            foreach (var p in callback.Result)
                            {
                                Pictures.Add(p);
                            }
                            if (action != null)
                            {
                                action();
                            }
                        }                    
                    }
                });
            });
        }

        public void AddToPic(System.Action action)
        {
            flickr.InterestingnessGetListAsync(PhotoSearchExtras.All, 1, 40, callback =>
            {
                // On error the action runs in the request callback without dispatching, and
                // Pictures is untouched.
                if (callback.HasError)
                {
                    if (action != null)
                    {
                        action();
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // The first successful load appends in server order; later loads add only
                        // photos not already present.
                        if (!picturesLoaded)
                        {
                            foreach (var p in callback.Result)
                            {
                                Pictures.Add(p);
                            }
                            picturesLoaded = true;
                        }
                        else
                        {
                            foreach (var p in callback.Result)
                            {
                                // Each new photo is inserted at index 0, so new ones end up
                                // reversed: new A, B, C before existing X gives C, B, A, X.
                                if (!CheckEixstInPictures(p))
                                    Pictures.Insert(0, p);
                            }
                        }
                    });
                    if (action != null)
                    {
                        action();
                    }
                }
            });
        }

        /// <summary>
        /// Matches by ThumbnailUrl, not by photo id, scanning the whole list, so each check costs
        /// time in proportion to Pictures.Count.
        /// </summary>
        private bool CheckEixstInPictures(Photo photo)
        {
            foreach (var p in Pictures)
            {
                if (p.ThumbnailUrl==photo.ThumbnailUrl)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the previous results before the request starts; the response is handled on the
        /// dispatcher and replaces whatever an earlier search's response added.
        /// </summary>
        public void GetSearchResult(Action<FlickrResult<PhotoCollection>> action)
        {
            FlickrHelper flickrHelper = new FlickrHelper();
            PhotoSearchOptions options = new PhotoSearchOptions();
            // Up to 40 results, filtered by the current Tags value.
            options.PerPage = 40;
            options.Tags = this.Tags;
            SearchPhotos.Clear();
            flickrHelper.flickr.PhotosSearchAsync(options, callback =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // The action receives the raw result in both cases, so callers check HasError
                    // themselves.
                    if (callback.HasError)
                    {
                        if (action != null)
                        {
                            action(callback);
                        }
                    }
                    else
                    {
                        SearchPhotos.Clear();
                        foreach (var p in callback.Result)
                        {
                            SearchPhotos.Add(p);
                        }
                        if (action != null)
                        {
                            action(callback);
                        }
                    }
                });
            });
        }

        public void GetRecentList(Action<FlickrResult<PhotoCollection>> action)
        {
            FlickrHelper flickrHelper = new FlickrHelper();
            // Page 1 with 30 per page; results are appended without clearing, so each call adds to
            // what earlier calls left.
            flickrHelper.flickr.PhotosGetRecentAsync(1, 30, callback =>
            {
                // On error the action runs directly in the request callback; on success it runs on
                // the dispatcher after the adds.
                if (callback.HasError)
                {
                    if (action != null)
                    {
                        action(callback);
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        foreach (var p in callback.Result)
                        {
                            RecentPhotos.Add(p);
                        }
                        if (action != null)
                        {
                            action(callback);
                        }
                    });
                }
            });
        }
    }
}
