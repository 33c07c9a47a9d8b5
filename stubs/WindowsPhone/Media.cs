// Stand-in for Silverlight's media types on Windows Phone (System.Windows.Media, .Imaging,
// .Animation): images are read, not drawn; transforms hold their values; storyboards set their
// key frames' values at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public abstract class Transform : DependencyObject { }

    public class CompositeTransform : Transform
    {
        public double Rotation { get; set; }
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
    }

    public abstract class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return (reference as UIElement)?.VisualChildren.Count ?? 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren[childIndex];
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        /// <summary>Reads the whole stream; the size is taken from a PNG or GIF header.</summary>
        public virtual void SetSource(Stream streamSource)
        {
            var data = new MemoryStream();
            streamSource.CopyTo(data);
            byte[] b = data.ToArray();
            if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                PixelWidth = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                PixelHeight = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            }
            else if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                PixelWidth = b[6] | (b[7] << 8);
                PixelHeight = b[8] | (b[9] << 8);
            }
            else
            {
                // Any other format, such as JPEG, gets a size of 1 by 1 when the stream is not
                // empty, whereas Silverlight decodes the image's real size.
                PixelWidth = PixelHeight = b.Length > 0 ? 1 : 0;
            }
        }
    }

    public class BitmapImage : BitmapSource
    {
        private Uri uriSource;

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        /// <summary>Setting it starts reading the image; ImageOpened or ImageFailed follows on the UI thread.</summary>
        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                Task.Run(() =>
                {
                    try
                    {
                        var data = new MemoryStream();
                        using (var response = WebRequest.Create(Resolve(value)).GetResponse())
                            response.GetResponseStream().CopyTo(data);
                        data.Position = 0;
                        Dispatcher.BeginInvoke(() =>
                        {
                            SetSource(data);
                            ImageOpened?.Invoke(this, new RoutedEventArgs());
                        });
                    }
                    catch (Exception e)
                    {
                        Dispatcher.BeginInvoke(() => ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs(e)));
                    }
                });
            }
        }

        /// <summary>A relative URI names a file of the app's package.</summary>
        private static Uri Resolve(Uri uri)
        {
            return uri.IsAbsoluteUri ? uri : new Uri(Path.Combine(AppContext.BaseDirectory, uri.OriginalString.TrimStart('/')));
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal string TargetName;
        internal string TargetProperty;
    }

    /// <summary>Run by VisualStateManager.GoToState: its key frames apply at once, with no timing.</summary>
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTargetName(Timeline element, string name) { element.TargetName = name; }
        public static void SetTargetProperty(Timeline element, string path) { element.TargetProperty = path; }
    }

    [ContentProperty("KeyFrames")]
    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
    }

    public class DiscreteObjectKeyFrame : DependencyObject
    {
        public object Value { get; set; }
    }
}
