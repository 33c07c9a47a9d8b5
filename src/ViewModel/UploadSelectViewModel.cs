/*
 * Holds the title, description, tags and image stream for an upload and raises change
 * notifications so the page can bind them; UploadPhotos sends them to Flickr. The upload uses a
 * fresh client signed with the stored OAuth token and secret, and Stream must be set first. The
 * callback reports errors in a message box, or runs the caller's action and then shows a success
 * message.
 */
using System;
using System.IO;
using System.Windows;

namespace ImageViewer.ViewModel
{
    public class UploadSelectViewModel : BaseViewModel
    {
        private string photoTitle = string.Empty;
        public string PhotoTitle
        {
            get
            {
                return photoTitle;
            }
            set
            {
                // Notification is raised only when the value actually differs, and the other
                // setters follow the same rule.
                if (photoTitle != value)
                {
                    photoTitle = value;
                    NotifyPropertyChanged("PhotoTitle");
                }
            }
        }

        private string description = string.Empty;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        private string tags = string.Empty;
        public string Tags
        {
            get
            {
                return tags;
            }
            set
            {
                if (tags != value)
                {
                    tags = value;
                    NotifyPropertyChanged("Tags");
                }
            }
        }

        private Stream stream = null;
        public Stream Stream
        {
            get
            {
                return stream;
            }
            set
            {
                if (stream != value)
                {
                    stream = value;
                    NotifyPropertyChanged("Stream");
                }
            }
        }

        public UploadSelectViewModel()
        {
        }

        public void UploadPhotos(Action action)
        {
            // Token and secret come from two separate LoadData calls.
            var token = Helper.IsoAccessToken.Current.LoadData().Token;
            FlickrNet.Flickr flickr = new FlickrNet.Flickr(Configration.Key, Configration.Secret);
            flickr.OAuthAccessToken = token;
            flickr.OAuthAccessTokenSecret = Helper.IsoAccessToken.Current.LoadData().TokenSecret;

            // The file name sent is always Bean, the three boolean flags are all true, and the
            // safety level and search hiding are both None.
            flickr.UploadPictureAsync(
                Stream,
                "Bean",
                PhotoTitle,
                Description,
                this.Tags,
                true,
                true,
                true,
                FlickrNet.ContentType.Photo,
                FlickrNet.SafetyLevel.None,
                FlickrNet.HiddenFromSearch.None,
                callback =>
                {
                    if (callback.HasError)
                    {
                        // Errors are shown through the dispatcher, since MessageBox needs the UI
                        // thread, and the action is not run.
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show(callback.ErrorMessage.ToString());
                        });
                    }
                    else
                    {
                        // action runs on the callback's thread, not the dispatcher, and before the
                        // success message is queued, so any UI work inside it must marshal itself.
                        if (action != null)
                        {
                            action();
                        }
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("图片上传成功！");
                        });
                    }
                });

        }
    }
}
