// Stand-in for the phone's own libraries: Microsoft.Phone.Shell (lifetime, app bar, live tile),
// Microsoft.Phone.Tasks (photo chooser), Microsoft.Devices.Sensors (accelerometer), the Maps
// control, the toolkit's controls and gestures, the web browser control and Microsoft.Phone.Info.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Xna.Framework;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    /// <summary>The app's lifetime; the host launches and closes it.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        /// <summary>
        /// Activated and Deactivated are never raised in this stub, unlike the phone, which raises
        /// them when the app is resumed or sent to the background.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void Launch() { Launching?.Invoke(this, new LaunchingEventArgs()); }

        /// <summary>As on the phone, the settings are saved when the app closes.</summary>
        internal void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
    }

    /// <summary>The app's start tile: the first of the active tiles, as on the phone.</summary>
    public class ShellTile
    {
        private static readonly ShellTile primary = new ShellTile();

        public static IEnumerable<ShellTile> ActiveTiles { get { return new[] { primary }; } }

        internal static ShellTileData Shown { get { return primary.data; } }

        private ShellTileData data;

        /// <summary>
        /// Update replaces all of the tile's data here, whereas on the phone a property left unset
        /// in the new data keeps the tile's current value.
        /// </summary>
        public void Update(ShellTileData data) { this.data = data; }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
        public string OriginalFileName { get; internal set; }
    }

    /// <summary>Shows the phone's photo picker; the host chooses the file.</summary>
    public class PhotoChooserTask
    {
        internal static PhotoChooserTask Open;

        /// <summary>
        /// ShowCamera is ignored in this stub; on the phone it adds a camera button to the picker.
        /// </summary>
        public bool ShowCamera { get; set; }
        public event EventHandler<PhotoResult> Completed;

        public void Show() { Open = this; }

        internal void Choose(string file)
        {
            Open = null;
            // The result is always OK here; on the phone, backing out of the picker gives
            // TaskResult.Cancel.
            var result = new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = File.OpenRead(file), OriginalFileName = file };
            Deployment.Current.Dispatcher.BeginInvoke(() => Completed?.Invoke(this, result));
        }
    }

    public class CameraCaptureTask { }
}

namespace Microsoft.Devices.Sensors
{
    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; internal set; }
    }

    /// <summary>Started accelerometers get the readings the host gives when the phone is tilted.</summary>
    public class Accelerometer
    {
        internal static readonly List<Accelerometer> Started = new List<Accelerometer>();

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start() { lock (Started) Started.Add(this); }

        public void Stop() { lock (Started) Started.Remove(this); }

        internal void Read(Vector3 acceleration)
        {
            CurrentValueChanged?.Invoke(this, new SensorReadingEventArgs<AccelerometerReading>
            {
                SensorReading = new AccelerometerReading { Acceleration = acceleration }
            });
        }
    }
}

namespace Microsoft.Phone.Controls.Maps
{
    /// <summary>The map control: centre and zoom are kept, no map is drawn.</summary>
    public class Map : Control
    {
        public GeoCoordinate Center { get; set; }
        public double ZoomLevel { get; set; }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PerformanceProgressBar : ProgressBar { }

    public class ToggleSwitch : ToggleButton { }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    /// <summary>A selector whose first item is selected once items are there (at layout, on the UI thread).</summary>
    public class Pivot : Selector
    {
        protected override ContentControl CreateContainer() { return new PivotItem(); }

        internal override void OnItemsRealized()
        {
            base.OnItemsRealized();
            Dispatcher.BeginInvoke(() =>
            {
                if (SelectedIndex == -1 && Realized.Count > 0) SelectedIndex = 0;
            });
        }
    }

    public class PinchStartedGestureEventArgs : EventArgs { }

    public class PinchGestureEventArgs : EventArgs
    {
        public double DistanceRatio { get; internal set; }
    }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;

        /// <summary>
        /// Each call raises one PinchStarted and one PinchDelta and nothing more, unlike the
        /// toolkit, which reports a pinch as a start, many deltas and a PinchCompleted.
        /// </summary>
        internal void Pinch(UIElement element, double ratio)
        {
            PinchStarted?.Invoke(element, new PinchStartedGestureEventArgs());
            PinchDelta?.Invoke(element, new PinchGestureEventArgs { DistanceRatio = ratio });
        }
    }

    public static class GestureService
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, GestureListener> listeners =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, GestureListener>();

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            return listeners.TryGetValue(obj, out GestureListener listener) ? listener : null;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            listeners.AddOrUpdate(obj, value);
        }
    }

    public static class TiltEffect
    {
        public static IList<Type> TiltableItems { get; } = new List<Type>();
    }

    public class NavigatingEventArgs : EventArgs
    {
        internal NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
        public bool Cancel { get; set; }
    }

    /// <summary>The browser control: it keeps the address it shows; the host stands in for the web page.</summary>
    public class WebBrowser : Control
    {
        public Uri Source { get; private set; }

        public event EventHandler<NavigatingEventArgs> Navigating;

        public void Navigate(Uri uri)
        {
            var e = new NavigatingEventArgs(uri);
            Navigating?.Invoke(this, e);
            if (!e.Cancel) Source = uri;
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        /// <summary>
        /// This counts only the managed heap, unlike the phone, which reports the app's whole
        /// memory use.
        /// </summary>
        public static long ApplicationCurrentMemoryUsage { get { return GC.GetTotalMemory(false); } }
    }
}

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        /// <summary>
        /// No range check here, unlike the real GeoCoordinate, which throws
        /// ArgumentOutOfRangeException for a latitude outside -90 to 90.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString()
        {
            return string.Format(Globalization.CultureInfo.InvariantCulture, "{0}, {1}", Latitude, Longitude);
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings: a dictionary kept in an isolated-storage file by Save().</summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (FileName)
                {
                    if (applicationSettings == null) applicationSettings = Load();
                    return applicationSettings;
                }
            }
        }

        public bool Contains(string key) { return ContainsKey(key); }

        /// <summary>
        /// Values are written with Convert.ToString and read back with Convert.ChangeType, so only
        /// simple types such as numbers, strings and booleans come back, unlike the phone, which
        /// serializes any data-contract type.
        /// </summary>
        public void Save()
        {
            var root = new Xml.Linq.XElement("settings");
            foreach (var pair in this)
                root.Add(new Xml.Linq.XElement("setting", new Xml.Linq.XAttribute("key", pair.Key),
                    new Xml.Linq.XAttribute("type", pair.Value?.GetType().FullName ?? ""),
                    Convert.ToString(pair.Value, Globalization.CultureInfo.InvariantCulture)));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(FileName))
                root.Save(stream);
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (var stream = store.OpenFile(FileName, FileMode.Open))
                    foreach (var e in Xml.Linq.XElement.Load(stream).Elements())
                    {
                        string type = (string)e.Attribute("type");
                        settings[(string)e.Attribute("key")] = type == "" ? null
                            : Convert.ChangeType(e.Value, Type.GetType(type), Globalization.CultureInfo.InvariantCulture);
                    }
            }
            return settings;
        }
    }
}
