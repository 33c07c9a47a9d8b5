/*
 * View model for a photo's detail page. On construction it takes the current photo from the
 * application object, wraps each of the photo's tags for binding, and starts loading the small
 * image from the photo's SmallUrl. When that bitmap opens, the action field runs, so an action set
 * after construction still fires if it is set before the image has opened.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FlickrNet;
using ImageViewer.Helper;
using System.Collections.ObjectModel;
using System.Windows;

namespace ImageViewer.ViewModel
{
    public class PhotoDetailViewModel : BaseViewModel
    {
        #region 

        private SaveIsoStorage<Photo> saveIsoStorage = new SaveIsoStorage<Photo>(Common.Constants.DetailPhoto);

        #endregion

        /// <summary>
        /// 保存当前图片的信息
        /// </summary>
        public Photo Photo
        {
            get
            {
                // The setter raises no change notification, so bindings read the value present
                // when they attach.
                return photo;
            }
            set
            {
                if (photo != value)
                {
                    photo = value;
                }
            }
        }


        #region 

        private ImageSource _SmallImage;
        /// <summary>
        /// 保存手机上的缩略图
        /// </summary>
        public ImageSource SmallImage
        {
            get
            {
                return _SmallImage;
            }
            set
            {
                if (_SmallImage != value)
                {
                    _SmallImage = value;
                    NotifyPropertyChanged("SmallImage");
                }
            } 
        }
        /// <summary>
        /// Optional callback run when the small image finishes opening; null means nothing runs.
        /// </summary>
        public Action action;
        #endregion

        #region 

        private App app = Application.Current as App;

        #endregion
        #region 

        private Photo photo = null;

        #endregion

        public PhotoDetailViewModel()
        {
            Labels = new ObservableCollection<Tags>();
            Photo = app.Photo;

            // Each tag string is wrapped in a Tags object so the collection items expose a
            // bindable tag property.
            foreach (var item in Photo.Tags)
            {
                Tags tags = new Tags();
                tags.tag = item;
                Labels.Add(tags);
            }
            DownloadSmalImage();
        }

        #region 保存缩略图

        private void DownloadSmalImage()
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.UriSource = new Uri(Photo.SmallUrl, UriKind.Absolute);
            // Assigning SmallImage raises its change notification so the bound view picks up the
            // bitmap.
            SmallImage = bitmap;
            bitmap.ImageOpened += (s, e) =>
           {
               if (action != null)
               {
                   action();
               }
           };
        }
        private ObservableCollection<Tags> labels;

        public ObservableCollection<Tags> Labels
        {
            get { return labels; }
            set { labels = value; }
        }

        #endregion
    }
    /// <summary>
    /// Wrapper giving each tag string a property that bindings can address.
    /// </summary>
    public class Tags
    {

        private string _tag;

        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

    }
}
