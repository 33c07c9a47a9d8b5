/*
 * Code-behind for the photo detail page: it binds to its own PhotoDetailViewModel and hands it
 * StopAinimation, and taps on the map or the image navigate to the big map or original picture
 * page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ImageViewer.ViewModel;
using Microsoft.Phone.Shell;


namespace ImageViewer.View
{
    public partial class PhotoDetailPage : PhoneApplicationPage
    {
        private PhotoDetailViewModel photoDetailViewModel = new PhotoDetailViewModel();
        public PhotoDetailPage()
        {
            InitializeComponent();
            this.DataContext = photoDetailViewModel;
            // Gives the view model a way to end the loading state, because only the page can reach
            // these named controls.
            photoDetailViewModel.action = StopAinimation;
        }

        private void StopAinimation()
        { 
            this.imThumbnail.Visibility=Visibility.Collapsed;
            this.imSmallUrl.Visibility = Visibility.Visible;
            this.loadingProgressBar.Visibility = Visibility.Collapsed;
        }

        private void map1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // No parameters go with the navigation, so the target page builds its own view model.
            this.NavigationService.Navigate(new Uri("/View/BigMapPage.xaml", UriKind.Relative));
        }

        private void Image_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/View/OriginalPicPage.xaml",UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            
        }
    }
}
