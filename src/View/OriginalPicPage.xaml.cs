/*
 * Shows full-size pictures in a pivot, tilts the picture in the selected item with the
 * accelerometer and lets the user pinch to zoom it. The view model is set as DataContext before
 * InitializeComponent, and OnNavigatedTo passes the Url query value to it. Sensor readings are
 * marshalled to the dispatcher before the visual tree is searched for the current Image, whose
 * CompositeTransform both the tilt and pinch handlers change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Devices.Sensors;
using ImageViewer.ViewModel;
using Microsoft.Xna.Framework;

namespace ImageViewer.View
{
    public partial class OriginalPicPage : PhoneApplicationPage
    {
        /// <summary>
        /// False until the pivot has loaded, and until then any selection change is forced back to
        /// the first item.
        /// </summary>
        bool isFirstTime = false;
        App app = Application.Current as App;
        public OriginalPicViewModel OriginalPicViewModel { get; set; }
        double initialAngle;
        double initialScale;
        Accelerometer acc;
        public OriginalPicPage()
        {
            OriginalPicViewModel = new OriginalPicViewModel();
            this.DataContext = OriginalPicViewModel;
					
            InitializeComponent();
            acc = new Accelerometer();
            acc.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(SensorCurrentValueChanged);
            try
            {
                // If the sensor cannot start, the exception text is shown and no readings arrive.
                acc.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void SensorCurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                Vector3 acceleration = args.SensorReading.Acceleration;
                // Only the generated container of the selected item is searched, and if it does
                // not exist yet the reading is ignored.
                PivotItem container = MainPovit.ItemContainerGenerator.ContainerFromIndex(MainPovit.SelectedIndex) as PivotItem;
                Image mg = container == null ? null : FindChildOfType<Image>(container);
                if (mg != null)
                {
                    CompositeTransform composite = mg.RenderTransform as CompositeTransform;
                    if (acceleration.X < 0)
                    {
                        // Rotation in degrees is the X reading times 100 for either sign, e.g. X =
                        // -0.3 gives -30 and X = 0.5 gives 50.
                        composite.Rotation = acceleration.X * 100;
                    }
                    else
                    {
                        composite.Rotation = acceleration.X * 100;
                    }
                }
            });
        }

        /// <summary>
        /// Breadth-first search below root, with root itself not tested. Siblings are checked last
        /// to first, the shallowest match is returned, and null comes back when none matches.
        /// </summary>
        private static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            var quee = new Queue<DependencyObject>();
            quee.Enqueue(root);
            while (quee.Count > 0)
            {
                DependencyObject item = quee.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(item) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(item, i);
                    var result = child as T;
                    if (result != null)
                    {
                        return result;
                    }
                    quee.Enqueue(child);
                }
            }
            return null;
        }
			

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            IDictionary<string, string> dictionary = this.NavigationContext.QueryString;
            if (dictionary.ContainsKey("Url"))
            {
                OriginalPicViewModel.Url = dictionary["Url"];
            }
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Going back leaves the page for good, so the accelerometer is stopped.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                acc.Stop();
            }
            base.OnNavigatedFrom(e);
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            Image img = sender as Image;
            var composite = img.RenderTransform as CompositeTransform;
            // Only ScaleX is remembered, and the delta handler applies it to both axes, so the
            // scales stay equal.
            initialScale = composite.ScaleX;
        }
        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            
            Image img = sender as Image;
            var composite = img.RenderTransform as CompositeTransform;        
            // Scale is relative to the start of the gesture, e.g. a start of 1.5 with fingers
            // twice as far apart gives 3.
            composite.ScaleX = initialScale * e.DistanceRatio;
            composite.ScaleY = initialScale * e.DistanceRatio;
        }
       

     private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes before Pivot_Loaded reset the pivot to item 0, and after that the
            // user's choice stands.
            if (!isFirstTime)
            {
                this.MainPovit.SelectedIndex = 0;
            }
        }

        private void Pivot_Loaded(object sender, RoutedEventArgs e)
        {
            isFirstTime = true;
        }
    }
}
