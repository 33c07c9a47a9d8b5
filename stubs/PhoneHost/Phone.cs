// Stand-in for the phone itself: creates the app on the UI thread (the caller's), navigates to the
// start page of WMAppManifest.xml, runs the dispatcher, prints the current page as text and turns
// the user's touches into the platform's events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;

namespace PhoneHost
{
    public class Phone
    {
        /// <summary>The UI thread counts as idle once its queue has stayed empty this long.</summary>
        private const int QuietMilliseconds = 300;
        private readonly List<string> errors = new List<string>();

        public ImageViewer.App App { get; private set; }
        public bool IsRunning { get; private set; }

        private PhoneApplicationPage Page { get { return App.RootFrame.Content as PhoneApplicationPage; } }

        public void Start()
        {
            // Like the phone, answer the app's many downloads and requests at once rather than in turn.
            ThreadPool.SetMinThreads(64, 64);
            App = new ImageViewer.App();
            IsRunning = true;
            PhoneApplicationService.Current.Launch();
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            string page = (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage");
            App.RootFrame.Navigate(new Uri("/" + page, UriKind.Relative));
            Settle();
        }

        /// <summary>Runs the UI thread's queue until it and the thread pool have been idle for a while.</summary>
        public void Settle()
        {
            var quiet = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < QuietMilliseconds)
            {
                int ran;
                try
                {
                    ran = Deployment.Current.Dispatcher.RunPending();
                }
                catch (Exception e)
                {
                    // Exceptions from queued UI work are recorded for Screen and the loop goes on.
                    // On a phone, an unhandled exception raises Application.UnhandledException and
                    // closes the app unless it is marked handled.
                    errors.Add(e.GetBaseException().ToString());
                    ran = 1;
                }
                if (ran > 0 || ThreadPool.PendingWorkItemCount > 0) quiet.Restart();
                else Thread.Sleep(10);
            }
        }

        public void Touch(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : null;
            switch (words[0])
            {
                case "tap":
                    var tapped = Find<UIElement>(arg);
                    tapped.RaiseTap();
                    (tapped as ButtonBase)?.RaiseClick();
                    break;
                case "select":
                    Find<Selector>(arg).SelectedIndex = int.Parse(rest);
                    break;
                case "type":
                    Find<TextBox>(arg).Text = rest ?? "";
                    break;
                case "key":
                    Find<UIElement>(arg).RaiseKeyUp((Key)Enum.Parse(typeof(Key), rest));
                    break;
                case "check":
                case "uncheck":
                    Find<ToggleButton>(arg).IsChecked = words[0] == "check";
                    break;
                case "appbar":
                    ((ApplicationBarIconButton)Page.ApplicationBar.Buttons[int.Parse(arg)]).RaiseClick();
                    break;
                case "choose":
                    if (PhotoChooserTask.Open == null) throw new InvalidOperationException("no photo chooser is open");
                    PhotoChooserTask.Open.Choose(Path.GetFullPath(line.Trim().Substring(7)));
                    break;
                case "signin":
                    var browser = Elements(Page).OfType<WebBrowser>().First();
                    browser.Navigate(new Uri(FlickrNet.SignInPage.Approve(browser.Source.ToString(), arg)));
                    break;
                case "scroll":
                    var list = Find<UIElement>(arg);
                    var viewer = Elements(list).OfType<ScrollViewer>().First();
                    viewer.ScrollToVerticalOffset(viewer.ScrollableHeight);
                    list.RaiseMouseMove();
                    break;
                case "tilt":
                    // Only the X axis is given and Y and Z read as zero, whereas a real
                    // accelerometer at rest still reports gravity on some axis.
                    var reading = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), 0, 0);
                    lock (Accelerometer.Started)
                        foreach (var accelerometer in Accelerometer.Started) accelerometer.Read(reading);
                    break;
                case "pinch":
                    var image = Find<UIElement>(arg);
                    GestureService.GetGestureListener(image).Pinch(image, double.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "back":
                    if (App.RootFrame.CanGoBack) App.RootFrame.GoBack();
                    else Touch("quit");
                    break;
                case "quit":
                    Settle();
                    PhoneApplicationService.Current.Close();
                    IsRunning = false;
                    return;
                default:
                    throw new InvalidOperationException("unknown touch: " + words[0]);
            }
            Settle();
        }

        private T Find<T>(string name) where T : class
        {
            // Only what is on screen can be touched.
            var found = Elements(Page).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name && Visible(e)) as T;
            if (found == null) throw new InvalidOperationException("no " + typeof(T).Name + " named " + name);
            return found;
        }

        private static bool Visible(UIElement element)
        {
            for (; element != null; element = element.VisualParent)
                if (element.Visibility == Visibility.Collapsed) return false;
            return true;
        }

        /// <summary>The element and all below it, realized templates included, breadth first.</summary>
        private static IEnumerable<UIElement> Elements(UIElement root)
        {
            var queue = new Queue<UIElement>(new[] { root });
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                yield return element;
                foreach (var child in element.VisualChildren.ToArray()) queue.Enqueue(child);
            }
        }

        /// <summary>The current page as text: what is visible, then message boxes and the live tile.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var page = Page;
            text.AppendLine("== " + (page == null ? "(no page)" : page.GetType().Name) + (page?.VisualState == null ? "" : " [" + page.VisualState + "]"));
            if (page != null) Show(page, text, "");
            if (page?.ApplicationBar != null)
                text.AppendLine("appbar: " + string.Join("  ", page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select((b, i) => "[" + i + "] " + b.Text)));
            lock (MessageBox.Shown)
            {
                foreach (var message in MessageBox.Shown) text.AppendLine("message: " + message);
                MessageBox.Shown.Clear();
            }
            if (ShellTile.Shown is StandardTileData tile)
                text.AppendLine("tile: " + tile.Title + " " + tile.BackgroundImage);
            foreach (var error in errors) text.AppendLine("! unhandled " + error);
            errors.Clear();
            return text.ToString().TrimEnd();
        }

        private static void Show(UIElement element, StringBuilder text, string indent)
        {
            if (element.Visibility == Visibility.Collapsed) return;
            string name = (element as FrameworkElement)?.Name;
            string line = Describe(element);
            if (line != null) text.AppendLine(indent + line);
            if (element is ListBox listBox)
            {
                text.AppendLine(indent + "list " + name + ": " + listBox.Containers.Count + " items" + (listBox.SelectedIndex >= 0 ? ", selected " + listBox.SelectedIndex : ""));
                foreach (var item in listBox.Containers)
                    text.AppendLine(indent + "  - " + string.Join(" ", Elements(item).Where(e => e.Visibility != Visibility.Collapsed).Select(Describe).Where(d => d != null)));
                return;
            }
            var children = element.VisualChildren.ToArray();
            if (element is Pivot pivot)
            {
                // Only the selected item of a pivot is on screen.
                text.AppendLine(indent + "pivot " + name + ": " + pivot.Containers.Count + " items, selected " + pivot.SelectedIndex);
                children = children.Where(c => pivot.Containers.IndexOf(c) == pivot.SelectedIndex).ToArray();
            }
            if (element is PivotItem pivotItem && pivotItem.Header != null) text.AppendLine(indent + "# " + pivotItem.Header);
            foreach (var child in children) Show(child, text, indent + (line != null ? "  " : ""));
        }

        private static string Describe(UIElement element)
        {
            string name = (element as FrameworkElement)?.Name;
            string label = string.IsNullOrEmpty(name) ? "" : name + ": ";
            switch (element)
            {
                case TextBlock t: return string.IsNullOrEmpty(t.Text) ? null : t.Text;
                case TextBox t: return "textbox " + label + "[" + t.Text + "]";
                case ToggleButton t: return (t.IsChecked == true ? "(x) " : "( ) ") + label + t.Content;
                case ButtonBase b: return "button " + label + b.Content;
                case Image i: return "image " + label + Source(i.Source) + Transform(i.RenderTransform);
                case Map m: return "map " + label + "centre " + m.Center + " zoom " + m.ZoomLevel;
                case ProgressBar p: return ("progress " + name).TrimEnd();
                case WebBrowser w: return "browser " + label + w.Source;
                default: return null;
            }
        }

        private static string Source(ImageSource source)
        {
            var bitmap = source as BitmapSource;
            if (bitmap == null) return "(none)";
            string size = bitmap.PixelWidth > 0 ? bitmap.PixelWidth + "x" + bitmap.PixelHeight : "loading";
            var image = source as BitmapImage;
            return image?.UriSource != null ? image.UriSource + " " + size : size;
        }

        private static string Transform(Transform transform)
        {
            var composite = transform as CompositeTransform;
            if (composite == null) return "";
            return string.Format(CultureInfo.InvariantCulture, " scale {0:0.##} rotation {1:0.##}", composite.ScaleX, composite.Rotation);
        }
    }
}
