/*
 * Shows a picture list bound to a PictureViewModel and sends taps on to the detail, settings and
 * upload pages. The app's navigation handler sends requests for the public page here once
 * configuration validates. A selected photo is handed over through the shared App.Photo property,
 * not through the query string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using FlickrNet;
using ImageViewer.ViewModel;
using ImageViewer.Util;
using ImageViewer.Helper;

namespace ImageViewer.View
{ 
    public partial class PicturePage : PhoneApplicationPage
    {
        PictureViewModel pictureViewModel = new PictureViewModel();
        SaveIsoStorage<Photo> saveDetailIsoStorage = new SaveIsoStorage<Photo>(Common.Constants.DetailPhoto);
        App app = Application.Current as App;
        
        public PicturePage()
        {
            InitializeComponent();
            DataContext = pictureViewModel;
            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(PicturePage_OrientationChanged);
        }

        void PicturePage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if ((e.Orientation & PageOrientation.Landscape) == PageOrientation.Landscape)
            {
            }
            else
            {
            }
        }

        /// <summary>
        /// Clearing SelectedIndex at the end raises this handler again with -1, and the early
        /// return ignores that call. The navigation is queued on the dispatcher, so it runs after
        /// that reset, which lets the same item be picked again later.
        /// </summary>
        private void ListPictureBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox).SelectedIndex == -1)
                return;
            var selectedListBoxItem = (sender as ListBox).SelectedItem as Photo;
            this.Dispatcher.BeginInvoke(() =>
            {
                app.Photo = selectedListBoxItem;
                NavigationService.Navigate(new Uri("/View/PhotoDetailPage.xaml", UriKind.Relative));
            });
            (sender as ListBox).SelectedIndex = -1;
        }

        private void SettingImage_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/SttingsPage.xaml", UriKind.Relative));
        }

        private void UploadImage_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/UploadSelectPage.xaml", UriKind.Relative));
        }
    }
}
