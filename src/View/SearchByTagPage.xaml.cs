/*
 * Shows the shared PublicPicViewModel's search results: the constructor starts the search and
 * binds the page to the view model, and the list selection handler records the chosen photo in the
 * App before opening the detail page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ImageViewer.ViewModel;
using ImageViewer.Common;


namespace ImageViewer.View
{
    public partial class SearchByTagPage : PhoneApplicationPage
    {
        App app = Application.Current as App;

        PublicPicViewModel publicPicViewModel = new ViewModelLocator().PublicPicViewModel;

        public SearchByTagPage()
        {
            InitializeComponent();
            InitialSearchResult();
        }

        private void InitialSearchResult()
        {
            publicPicViewModel.GetSearchResult(callback =>
            {
                // The callback always hides the progress bar and shows the count label. A failure
                // swaps the list for the error text, and only on success is the total filled in.
                if (callback.HasError)
                {
                    ListPhotosBoxs.Visibility = System.Windows.Visibility.Collapsed;
                    txtException.Visibility = System.Windows.Visibility.Visible;
                }

                TxtShowResultCount.Visibility = System.Windows.Visibility.Visible;
                loadingProgressBar.Visibility = System.Windows.Visibility.Collapsed;

                if (!callback.HasError)
                {
                    txtSearchResult.Text = callback.Result.Total.ToString();
                }
            });

            this.DataContext = publicPicViewModel;
        }
        private void ListPhotosBoxs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            app.Photos = publicPicViewModel.SearchPhotos;
            // Resetting SelectedIndex to -1 at the end raises this handler again, and this check
            // ends that second pass after app.Photos has been set again.
            if (((ListBox)sender).SelectedIndex == -1) return;

            var photo = ((ListBox)sender).SelectedItem as FlickrNet.Photo;
            app.Photo = photo;

            int position = publicPicViewModel.SearchPhotos.IndexOf(photo);
            app.PhotoIndex = position;

            Dispatcher.BeginInvoke(() =>
            {
                // The Url query value carries the list position, not an address.
                NavigationService.Navigate(new Uri("/View/PhotoDetailPage.xaml" + string.Format("?Url={0}", position), UriKind.Relative));
            });
            ((ListBox)sender).SelectedIndex = -1;
        }


        private void SettingImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/SttingsPage.xaml", UriKind.Relative));
        }
    }
}
