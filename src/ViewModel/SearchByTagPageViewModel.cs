using System.Collections.ObjectModel;
using System.Windows;
using FlickrNet;

namespace ImageViewer.ViewModel
{
    public class SearchByTagPageViewModel : BaseViewModel
    {
        public ObservableCollection<Photo> Photos { get; set; }

        private string _Tags = string.Empty;

        public string Tags
        {
            get
            {
                return _Tags;
            }
            set
            {
                if (_Tags != value)
                {
                    _Tags = value;
                    NotifyPropertyChanged("Tags");
                }
            }
        }

        public SearchByTagPageViewModel()
        {
            this.Photos = new ObservableCollection<Photo>();
        }

        /// <summary>
        /// Asks Flickr for up to 30 photos with the current Tags and adds them to Photos on the UI
        /// dispatcher; a failed search adds nothing. Photos is not cleared first, so results pile
        /// up across searches.
        /// </summary>
        public void GetSearchResult()
        {
            Helper.FlickrHelper flickrHelper = new Helper.FlickrHelper();
            // PerPage limits a single call to 30 results.
            var options = new PhotoSearchOptions { PerPage = 30, Tags = this.Tags };
            flickrHelper.flickr.PhotosSearchAsync(options,
                callback =>
                {
                    if (callback.HasError) return;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        foreach (var item in callback.Result)
                        {
                            Photos.Add(item);
                        }
                    });
                });
        }
    }
}
