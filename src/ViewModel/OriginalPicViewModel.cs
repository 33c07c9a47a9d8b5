/*
 * View model for the original-picture page that exposes the photo list shared through App.Photos,
 * plus a bindable Url and ExtendedImage; each setter notifies only on a real change.
 */
using FlickrNet;
using ImageViewer.Helper;
using System.Collections.ObjectModel;
using System.Windows;
using ImageTools;

namespace ImageViewer.ViewModel
{
    public class OriginalPicViewModel:BaseViewModel
    {
        private string url = string.Empty;
        public string Url
        {
            get { return url; }
            set {
                if (url!=value)
                {
                    url = value;
                    NotifyPropertyChanged("Url");
                }
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so app is already set when the
        /// constructor reads Photos from it.
        /// </summary>
        App app = Application.Current as App;

        private SaveIsoStorage<ObservableCollection<Photo>> saveIsoStorage = new SaveIsoStorage<ObservableCollection<Photo>>(Common.Constants.FullScreenPhoto);

        private ExtendedImage image = null;
        public ExtendedImage Image
        {
            get { return image; }
            set { 
                if (image!=value)
                {
                    image = value;
                    NotifyPropertyChanged("Image");
                }
            }
        }

        private ObservableCollection<Photo> photo = null;
        public ObservableCollection<Photo> Photo { get { return photo;}  
            set { 
                if (photo!=value)
                {
                    photo = value;
                    NotifyPropertyChanged("Photo");
                } 
            } 
        }

        public OriginalPicViewModel()
        {
            // Takes the collection reference App.Photos holds at this moment; PictureViewModel
            // stores its Pictures list there, so later additions show here, but a later
            // reassignment of App.Photos does not.
            Photo = app.Photos;
        }
    }
}
