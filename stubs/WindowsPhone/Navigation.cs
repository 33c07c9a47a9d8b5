// Stand-in for Windows Phone's page navigation (System.Windows.Navigation and the frame and page of
// Microsoft.Phone.Controls): pages are created from the app's embedded XAML on the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
        }

        public object Content { get; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigatingCancelEventArgs : EventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }

        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
        public bool Cancel { get; set; }
    }

    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        /// <summary>
        /// This NavigationService has only Navigate, unlike the phone's, which also offers GoBack,
        /// CanGoBack and the back stack.
        /// </summary>
        public bool Navigate(Uri source) { return frame.Navigate(source); }
    }
}

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation
    {
        None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }

        /// <summary>
        /// Nothing in this stub raises OrientationChanged, unlike the phone, which raises it when
        /// the page turns between portrait and landscape.
        /// </summary>
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }

        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<Tuple<PhoneApplicationPage, Uri>> backStack = new Stack<Tuple<PhoneApplicationPage, Uri>>();
        private Uri current;

        public event NavigatingCancelEventHandler Navigating;
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack { get { return backStack.Count > 0; } }

        /// <summary>Raises Navigating; unless cancelled, the page is created and shown on the UI thread.</summary>
        public bool Navigate(Uri source)
        {
            var navigating = new NavigatingCancelEventArgs(source, NavigationMode.New);
            Navigating?.Invoke(this, navigating);
            if (navigating.Cancel) return false;
            Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationPage page;
                try
                {
                    page = CreatePage(source);
                }
                catch (Exception e)
                {
                    var failed = new NavigationFailedEventArgs(source, e);
                    NavigationFailed?.Invoke(this, failed);
                    if (failed.Handled) return;
                    throw;
                }
                if (Content is PhoneApplicationPage previous) backStack.Push(Tuple.Create(previous, current));
                Show(page, source, NavigationMode.New);
            });
            return true;
        }

        /// <summary>
        /// No Navigating event is raised here, so a back step cannot be cancelled, unlike the
        /// phone, whose back navigation raises Navigating with NavigationMode.Back.
        /// </summary>
        public void GoBack()
        {
            var previous = backStack.Pop();
            Show(previous.Item1, previous.Item2, NavigationMode.Back);
        }

        private void Show(PhoneApplicationPage page, Uri uri, NavigationMode mode)
        {
            (Content as PhoneApplicationPage)?.NavigatedFrom(new NavigationEventArgs(page, uri, mode));
            current = uri;
            Content = page;
            page.NavigationService = new NavigationService(this);
            string[] parts = uri.OriginalString.Split(new[] { '?' }, 2);
            var query = new Dictionary<string, string>();
            if (parts.Length > 1)
                foreach (var pair in parts[1].Split('&').Where(p => p.Contains("=")))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    query[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
                }
            page.NavigationContext = new NavigationContext(query);
            var e = new NavigationEventArgs(page, uri, mode);
            page.NavigatedTo(e);
            Navigated?.Invoke(this, e);
            page.RaiseLoaded();
        }

        /// <summary>The page is the x:Class of the XAML embedded in the app under that path.</summary>
        private static PhoneApplicationPage CreatePage(Uri source)
        {
            string path = source.OriginalString.Split('?')[0].TrimStart('/');
            var assembly = Application.Current.GetType().Assembly;
            using (Stream xaml = assembly.GetManifestResourceStream(path))
            {
                if (xaml == null) throw new InvalidOperationException("No page at " + path);
                string type = (string)XDocument.Load(xaml).Root.Attribute(XamlContext.X + "Class");
                return (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(type, true));
            }
        }
    }

    /// <summary>
    /// TransitionFrame adds nothing to PhoneApplicationFrame here, unlike the toolkit's, which
    /// animates page transitions.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame { }
}
