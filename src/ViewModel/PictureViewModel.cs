/*
 * Loads the signed-in user's photo stream, favourites, photos of the user, interesting photos and
 * contacts into bindable collections as soon as it is constructed. Each loader sends one
 * asynchronous FlickrNet request. On success its callback moves onto the UI dispatcher, fills the
 * matching collection and, except for interesting photos, stores the server's total as a display
 * string. The user id comes from IsoAccessToken, and the photo stream collection is also published
 * as App.Photos for other pages.
 */
using FlickrNet;
using ImageViewer.Helper;
using System.Collections.ObjectModel;
using System.Windows;

namespace ImageViewer.ViewModel
{
    public class PictureViewModel : BaseViewModel
    {
        /// <summary>
        /// One helper client serves four of the five loaders; the photo stream loader builds its
        /// own client.
        /// </summary>
        FlickrHelper flickrHelper = new FlickrHelper();
        SaveIsoStorage<ObservableCollection<Photo>> saveIsoStorage = new SaveIsoStorage<ObservableCollection<Photo>>(Common.Constants.FullScreenPhoto);
        private App app = Application.Current as App;

        private ObservableCollection<Photo> pictures = new ObservableCollection<Photo>();
        private ObservableCollection<Photo> interestingPhotos=new ObservableCollection<Photo>();
        private ObservableCollection<Photo> favourites = new ObservableCollection<Photo>();
        private ObservableCollection<Photo> photosOfYou= new ObservableCollection<Photo>();
        private ObservableCollection<FlickrNet.Contact> myContacts = new ObservableCollection<Contact>();

        public ObservableCollection<Photo> Pictures
        {
            get { return pictures; }
            set { pictures = value; }
        }

        public ObservableCollection<Photo> InterestingPhotos
        {
            get { return interestingPhotos; }
            set { interestingPhotos = value; }
        }

        public ObservableCollection<Photo> Favourites
        {
            get { return favourites; }
            set { favourites = value; }
        }

        public ObservableCollection<Photo> PhotosOfYou
        {
            get { return photosOfYou; }
            set { photosOfYou = value; }
        }

        public ObservableCollection<FlickrNet.Contact> MyContacts
        {
            get { return myContacts; }
            set { myContacts = value; }
        }

        /// <summary>
        /// The four totals are strings so they bind straight to text; each reads "0" until its
        /// request succeeds and stays so if the request fails.
        /// </summary>
        private string _TotalStreams = "0";

        public string TotalStreams
        {
            get { return _TotalStreams; }
            set {
                if (_TotalStreams!=value)
                    _TotalStreams = value;
                NotifyPropertyChanged("TotalStreams");
            }
        }
        private string _TotalPhotosOf="0";

        public string TotalPhotosOf
        {
            get { return _TotalPhotosOf; }
            set {
                if (_TotalPhotosOf!=value)
                    _TotalPhotosOf = value;
                NotifyPropertyChanged("TotalPhotosOf");
            }
        }

        private string _TotalFavourite = "0";

        public string TotalFavourite
        {
            get { return _TotalFavourite; }
            set {
                if (_TotalFavourite!=value)
                    _TotalFavourite = value;
                NotifyPropertyChanged("TotalFavourite");
            }
        }


        private string _TotalContacts = "0";

        public string TotalContacts
        {
            get { return _TotalContacts; }
            set {
                if (_TotalContacts!=value)
                _TotalContacts = value;
                NotifyPropertyChanged("TotalContacts");
            }
        }
        

        public PictureViewModel()
        {
            // Re-creates all five collections before any loader runs, so every loader adds into
            // these instances.
            Pictures = new ObservableCollection<Photo>();
            Favourites = new ObservableCollection<Photo>();
            PhotosOfYou = new ObservableCollection<Photo>();
            InterestingPhotos = new ObservableCollection<Photo>();
            MyContacts = new ObservableCollection<Contact>();
            // Each of the five loaders below starts an independent async request, so their results
            // can arrive in any order; a failed request leaves its list empty. Results are added on
            // the UI dispatcher, as the lists are bound.
            GetMyPublicPhoto();
            GetMyFavourite();
            GetPhotosOf();
            GetInterstingPhotos();
            GetContacts();
        }

        private void GetMyPublicPhoto()
        {
            // This loader builds its own client and sets the OAuth token and secret from
            // IsoAccessToken on it; LoadData is called once for each value used.
            string token = IsoAccessToken.Current.LoadData().Token;
            Flickr flickr = new Flickr(Configration.Key, Configration.Secret);
            flickr.OAuthAccessToken = token;
            flickr.OAuthAccessTokenSecret = IsoAccessToken.Current.LoadData().TokenSecret;

            // Page 1 at 4 per page: at most four photos are shown, while Total carries the full
            // count, e.g. 4 shown of 57 gives TotalStreams "57".
            flickr.PeopleGetPhotosAsync(IsoAccessToken.Current.LoadData().UserId, PhotoSearchExtras.All, 1, 4, callback =>
            {
                // No error is passed on; TotalStreams keeps its "0" and nothing is dispatched.
                if (callback.HasError) return;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Items are added one at a time, so bound lists grow item by item, and the
                    // total is set only after the loop.
                    foreach (var item in callback.Result)
                    {
                        Pictures.Add(item);
                    }
                    TotalStreams = callback.Result.Total.ToString();
                    // Publishes the same collection reference, not a copy, so OriginalPicViewModel
                    // sees these photos; this runs after the adds.
                    app.Photos = Pictures;
                });
            });

        }

        private void GetMyFavourite()
        {
            // Page 1 with 4 per page; unlike the other two user-photo loaders, no user id is
            // passed here.
            flickrHelper.flickr.FavoritesGetListAsync(1, 4, callback =>
            {
                if (callback.HasError) return;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var item in callback.Result)
                    {
                        Favourites.Add(item);
                    }
                    TotalFavourite = callback.Result.Total.ToString();
                });
            });
        }

        private void GetPhotosOf()
        {
            // Photos the user appears in, looked up by the stored user id, with the same four-item
            // page.
            flickrHelper.flickr.PeopleGetPhotosOfAsync(IsoAccessToken.Current.LoadData().UserId, PhotoSearchExtras.All, 1, 4, callback =>
            {
                if (callback.HasError) return;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var item in callback.Result)
                    {
                        PhotosOfYou.Add(item);
                    }
                    TotalPhotosOf = callback.Result.Total.ToString();
                });
            });
        }

        private void GetInterstingPhotos()
        { 
            // Twenty photos from page 1, and no total is kept, so this list has no count property.
            flickrHelper.flickr.InterestingnessGetListAsync(PhotoSearchExtras.All, 1, 20, callback =>
            {
                if (callback.HasError) return;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var item in callback.Result)
                    {
                        InterestingPhotos.Add(item);
                    }
                });
            });
        }

        private void GetContacts()
        {
            // Contacts are requested without paging arguments, so the count shown comes from the
            // result's Total.
            flickrHelper.flickr.ContactsGetListAsync(callback => 
            { 
                if (callback.HasError) return;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach(var item in callback.Result)
                    {
                        MyContacts.Add(item);
                    }
                    TotalContacts=callback.Result.Total.ToString();
                });
            });
        }

    }
}
