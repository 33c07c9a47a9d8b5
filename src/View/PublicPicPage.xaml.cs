/*
 * Front page for browsing public photos. On each visit a background worker loads the popular and
 * recent lists through PublicPicViewModel, then polls again at the interval set in AppSetting
 * until the page is left. The first completed load moves the visual state out of loading.
 * Scrolling the popular list to its bottom pulls the next batch on a separate thread. Choosing a
 * photo from either list stores that list, the photo and its index on the App object, then
 * navigates to the detail page with the index as its Url query value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ImageViewer.ViewModel;
using FlickrNet;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using ImageViewer.Common;
using System.Threading;
using ImageViewer.Helper;
using System.ComponentModel;

namespace ImageViewer.View
{
    public partial class PublicPicPage : PhoneApplicationPage
    {
        PublicPicViewModel publicPicViewModel = new ViewModelLocator().PublicPicViewModel;
        /// <summary>
        /// Becomes true once the NotIsLoading state has been applied, so later refreshes skip the
        /// transition; it is set on the UI thread inside the queued call.
        /// </summary>
        public bool animation = false;
        App app = Application.Current as App;
        SaveIsoStorage<System.Collections.ObjectModel.ObservableCollection<Photo>> saveIsoStorage = new SaveIsoStorage<System.Collections.ObjectModel.ObservableCollection<Photo>>(Constants.FullScreenPhoto);

        BackgroundWorker backgroundCheckWorker;

        BackgroundWorker BackgroundCheckWorker
        {
            get
            {
                return backgroundCheckWorker;
            }
            set
            {
                backgroundCheckWorker = value;
            }
        }

        public PublicPicPage()
        {
            InitializeComponent();
            DataContext = publicPicViewModel;
            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(PicturePage_OrientationChanged);
        }

        /// <summary>
        /// A new worker is created on every visit and starts loading popular and recent lists off
        /// the UI thread; leaving the page cancels it.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

                BackgroundCheckWorker = new BackgroundWorker();
                BackgroundCheckWorker.WorkerSupportsCancellation = true;
                BackgroundCheckWorker.DoWork += new DoWorkEventHandler(BackgroundCheckWorker_DoWork);
                BackgroundCheckWorker.RunWorkerAsync();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Cancellation is checked only before Refresh in DoWork and before a polling restart,
            // so a load already in progress still completes and invokes its callback.
            BackgroundCheckWorker.CancelAsync();
        }

        public void BackgroundCheckWorker_DoWork(object sender, DoWorkEventArgs e)
        {
                BackgroundWorker worker = sender as BackgroundWorker;
                // A worker that is canceled before its work starts skips the refresh entirely.
                if (!worker.CancellationPending)
                {
                    Refresh(worker);
                }
        }

        /// <summary>
        /// Runs on the worker thread; AddToPic calls StopWakeUpAnimation when it completes, for the
        /// same worker, so each visit's refreshes run on that visit's worker.
        /// </summary>
        private void Refresh(BackgroundWorker worker)
        {
            publicPicViewModel.AddToPic(() => StopWakeUpAnimation(worker));

            // The recent list is requested together with the popular one; only the popular load's
            // callback drives the loading state and the polling.
            publicPicViewModel.GetRecentList((callback) =>
                {
                    
                }
                );
        }

        private void StopWakeUpAnimation(BackgroundWorker worker)
        {
            if (!animation)
                Dispatcher.BeginInvoke(() =>
                    {
                        VisualStateManager.GoToState(this, "NotIsLoading", true);
                        animation = true;
                    });
                // Re-runs the refresh only once the worker has finished, after sleeping
                // CheckUpdateMillisecondSpan on the calling thread, unless the page was left meanwhile;
                // a value of 0 or less turns polling off.
                if (!worker.IsBusy)
                {
                    if (ImageViewer.Helper.AppSetting.CheckUpdateMillisecondSpan > 0)
                    {
                        System.Threading.Thread.Sleep(ImageViewer.Helper.AppSetting.CheckUpdateMillisecondSpan);
                        if (!worker.CancellationPending)
                            worker.RunWorkerAsync();
                    }
                }
        }

        private void PicturePage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Testing the Landscape bit matches both LandscapeLeft and LandscapeRight and sizes
            // the list to 800 by 400; any portrait orientation gives 480 by 600.
            if ((e.Orientation & PageOrientation.Landscape) == PageOrientation.Landscape)
            {
                ListPictureBox.Width = 800;
                ListPictureBox.Height = 400;
            }
            else
            {
                ListPictureBox.Width = 480;
                ListPictureBox.Height = 600;
            }
        }

        private void ListPictureBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is stored before the -1 check, so even the event raised when the selection
            // is cleared below reassigns App.Photos to the popular collection.
            app.Photos = publicPicViewModel.Pictures;
            if ((sender as ListBox).SelectedIndex == -1)
                return;
            var selectedListBoxItem = (sender as ListBox).SelectedItem as Photo;
            app.Photo = selectedListBoxItem;
            // The position goes into both App.PhotoIndex and the query string. Picking the third
            // item, for example, navigates to /View/PhotoDetailPage.xaml?Url=2 after the selection
            // reset below has run.
            var position = publicPicViewModel.Pictures.IndexOf(selectedListBoxItem);
            app.PhotoIndex = position;
            this.Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/View/PhotoDetailPage.xaml" + string.Format("?Url={0}", position), UriKind.Relative));
            });
            (sender as ListBox).SelectedIndex = -1;
        }

        private void Image_Tap(object sender, GestureEventArgs e)
        {
        }

        private void SettingImage_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/View/SttingsPage.xaml", UriKind.Relative));
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/View/LoginPage.xaml", UriKind.Relative));
                });
        }

        private void ListPictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            // The ListBox's own ScrollViewer is found by walking its visual tree; without one the
            // end-of-list check cannot run, so an exception is thrown.
            ScrollViewer scrollViewer = FindChildOfType<ScrollViewer>(ListPictureBox);
            if (scrollViewer == null)
            {
                throw new InvalidOperationException("Error");
            }

            // An offset that reaches ScrollableHeight means the list is scrolled to its end. Each
            // move event there shows the progress bar and starts its own thread to fetch the next
            // page, and that fetch's callback hides the bar again on the UI thread.
            if (scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight)
            {
                loadingProgressBarAdd.Visibility = Visibility.Visible;
                new Thread(
                () =>
                {
                    publicPicViewModel.AddNextToPic(
                                            () =>
                                            {
                                                this.Dispatcher.BeginInvoke(
                                                    () =>
                                                    {
                                                        loadingProgressBarAdd.Visibility = Visibility.Collapsed;
                                                    });
                                            });
                }
                ).Start();
            }
        }

        /// <summary>
        /// Breadth-first search below root that returns the first child castable to T, testing each
        /// node's children from the last index to the first; root itself is never tested, and null
        /// is returned when nothing matches.
        /// </summary>
        private static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);

            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Focus moves off the text box before navigating, and the search page is opened
                // without query parameters.
                this.Focus();
                NavigationService.Navigate(new Uri("/View/SearchByTagPage.xaml", UriKind.Relative));
                return;
            }
        }

        private void ListRecentBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same hand-off as the popular list, but App.Photos and the index refer to
            // RecentPhotos, so the stored index is a position within that collection.
            app.Photos = publicPicViewModel.RecentPhotos;
            if ((sender as ListBox).SelectedIndex == -1)
                return;
            var selectedListBoxItem = (sender as ListBox).SelectedItem as Photo;
            app.Photo = selectedListBoxItem;
            var position = publicPicViewModel.RecentPhotos.IndexOf(selectedListBoxItem);
            app.PhotoIndex = position;
            this.Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/View/PhotoDetailPage.xaml" + string.Format("?Url={0}", position), UriKind.Relative));
            });
            (sender as ListBox).SelectedIndex = -1;
        }
    }
}
