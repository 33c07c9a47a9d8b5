/*
 * Lets the user pick a photo, or take one through the chooser's camera option, and shows it as a
 * preview. It then uploads the photo through UploadSelectViewModel, keeping a progress bar visible
 * until the upload callback runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using FlickrNet;
using ImageViewer.ViewModel;
using Microsoft.Phone.Tasks;

namespace ImageViewer.View
{
    public partial class UploadSelectPage : PhoneApplicationPage
    {
        UploadSelectViewModel uploadSelectViewModel = new UploadSelectViewModel();
        CameraCaptureTask camera = new CameraCaptureTask();
        PhotoChooserTask photoChooser = new PhotoChooserTask();
        public UploadSelectPage()
        {
            InitializeComponent();
            DataContext = uploadSelectViewModel;
            photoChooser.Completed += new EventHandler<PhotoResult>(photoChooser_Completed);
        }

        void photoChooser_Completed(object sender, PhotoResult e)
        {
            try
            {
                if (e.TaskResult == TaskResult.OK)
                {
                    System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    // Decoding the preview reads the stream, so the stream is rewound to 0 before
                    // it goes to the view model, letting the upload read the photo from its start.
                    bitmap.SetSource(e.ChosenPhoto);
                    UploadImage.Source = bitmap;
                    e.ChosenPhoto.Position = 0;
                    uploadSelectViewModel.Stream = e.ChosenPhoto;
                }
               
            }
            catch (Exception ex)
            {
                // Any failure while decoding or storing the photo is shown to the user in full
                // instead of propagating.
                MessageBox.Show(ex.ToString());
                
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            photoChooser.ShowCamera = true;
            photoChooser.Show();
        }

        private void UploadBarIconButton_Click(object sender, EventArgs e)
        {
            // The progress bar is shown only when a chosen photo is sent.
            if(uploadSelectViewModel.Stream != null)
            {
                loadingProgressBar.Visibility = Visibility.Visible;
                uploadSelectViewModel.UploadPhotos(UploadSuccess);
            }
        }

        private void UploadSuccess()
        {
            // Hiding the bar is queued on the dispatcher, so this callback can be invoked from any
            // thread.
            Dispatcher.BeginInvoke(() => 
            {
                loadingProgressBar.Visibility = Visibility.Collapsed;
            });
            
        }
    }
}
