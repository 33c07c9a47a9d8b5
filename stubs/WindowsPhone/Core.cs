// Stand-in for Silverlight's core types on Windows Phone (System.Windows): the element tree,
// the application object, the UI dispatcher, resources, message boxes and visual states.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

[assembly: InternalsVisibleTo("PhoneHost")]

namespace System.Windows.Threading
{
    /// <summary>The UI thread's queue: actions run in order when the host runs the queue.</summary>
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private Thread thread;

        /// <summary>Whether the caller is on the UI thread: the thread that last ran the queue.</summary>
        public bool CheckAccess() { return thread == null || thread == Thread.CurrentThread; }

        /// <summary>
        /// Returns nothing, whereas Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action action)
        {
            lock (queue) queue.Enqueue(action);
        }

        /// <summary>Runs queued actions until none is left; returns how many ran.</summary>
        internal int RunPending()
        {
            int count = 0;
            thread = Thread.CurrentThread;
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0) return count;
                    action = queue.Dequeue();
                }
                count++;
                try { action(); }
                catch (Exception e) when (Application.Current != null && Application.Current.Handle(e)) { }
            }
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Markup
{
    /// <summary>Names the property that an element's XAML content goes to.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace System.Windows
{
    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception error) { ErrorException = error; }
        public Exception ErrorException { get; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs { }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e) { ExceptionObject = e; }
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    public class DependencyObject
    {
        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }
    }

    public class UIElement : DependencyObject
    {
        internal readonly List<UIElement> VisualChildren = new List<UIElement>();
        internal UIElement VisualParent;

        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event KeyEventHandler KeyUp;
        public event MouseEventHandler MouseMove;

        internal void RaiseTap() { Tap?.Invoke(this, new GestureEventArgs()); }
        internal void RaiseKeyUp(Key key) { KeyUp?.Invoke(this, new KeyEventArgs(key)); }
        internal void RaiseMouseMove() { MouseMove?.Invoke(this, new MouseEventArgs()); }

        internal void AddVisualChild(UIElement child)
        {
            if (child == null) return;
            child.VisualParent = this;
            VisualChildren.Add(child);
            (child as FrameworkElement)?.RefreshBindings();
        }

        internal void RemoveVisualChild(UIElement child)
        {
            if (child != null && VisualChildren.Remove(child)) child.VisualParent = null;
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        internal readonly List<BindingExpression> Bindings = new List<BindingExpression>();
        internal Dictionary<string, object> NameScope;
        internal string VisualState;
        internal readonly List<VisualStateGroup> VisualStateGroups = new List<VisualStateGroup>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;
        /// <summary>
        /// Never raised in this stub, which has no layout, whereas Silverlight raises it when
        /// layout changes the element's size.
        /// </summary>
        public event SizeChangedEventHandler SizeChanged;

        /// <summary>Inherited from the nearest element above that has one set.</summary>
        public object DataContext
        {
            get
            {
                if (hasDataContext) return dataContext;
                return (VisualParent as FrameworkElement)?.DataContext;
            }
            set
            {
                dataContext = value;
                hasDataContext = true;
                RefreshBindings();
            }
        }

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                var scope = (e as FrameworkElement)?.NameScope;
                if (scope != null) return scope.TryGetValue(name, out object found) ? found : null;
            }
            return null;
        }

        internal void RefreshBindings()
        {
            foreach (var binding in Bindings.ToArray()) binding.Refresh();
            foreach (var child in VisualChildren.ToArray()) (child as FrameworkElement)?.RefreshBindings();
        }

        /// <summary>Sends a value the user changed back through its two-way binding.</summary>
        internal void OnUserChanged(string property)
        {
            foreach (var binding in Bindings)
                if (binding.Property.Name == property) binding.UpdateSource();
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var child in VisualChildren.ToArray()) (child as FrameworkElement)?.RaiseLoaded();
        }
    }

    public class DataTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Xaml;
        internal XamlContext Context;

        public DependencyObject LoadContent()
        {
            return Context.LoadTemplate(Xaml);
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlContext.LoadComponent(component, resourceLocator);
        }

        /// <summary>Gives an exception of the UI thread to the app; true when it handled it.</summary>
        internal bool Handle(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    /// <summary>
    /// Only None and OK exist here, whereas Silverlight also defines Cancel, Yes and No.
    /// </summary>
    public enum MessageBoxResult { None = 0, OK = 1 }

    public static class MessageBox
    {
        /// <summary>Messages shown and not yet read by the host.</summary>
        internal static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// Returns OK at once, whereas Silverlight blocks until the user closes the box.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            lock (Shown) Shown.Add(messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    [ContentProperty("States")]
    public class VisualStateGroup : DependencyObject
    {
        public List<VisualState> States { get; } = new List<VisualState>();
    }

    [ContentProperty("Storyboard")]
    public class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    public static class VisualStateManager
    {
        public static IList GetVisualStateGroups(FrameworkElement obj) { return obj.VisualStateGroups; }

        /// <summary>Records the state and runs its storyboard from the visual state groups of the
        /// control's content: each key frame's value is set at once on the named element.</summary>
        public static bool GoToState(System.Windows.Controls.Control control, string stateName, bool useTransitions)
        {
            // useTransitions is ignored here, whereas Silverlight runs the group's
            // VisualTransitions when it is true.
            control.VisualState = stateName;
            var root = (control as System.Windows.Controls.ContentControl)?.Content as FrameworkElement;
            VisualState state = root?.VisualStateGroups.SelectMany(g => g.States).FirstOrDefault(s => s.Name == stateName);
            if (state == null) return false;
            if (state.Storyboard == null) return true;
            foreach (var animation in state.Storyboard.Children.OfType<ObjectAnimationUsingKeyFrames>())
            {
                object target = root.FindName(animation.TargetName);
                PropertyInfo property = target.GetType().GetProperty(animation.TargetProperty);
                foreach (var frame in animation.KeyFrames)
                    property.SetValue(target, XamlContext.ConvertTo(frame.Value, property.PropertyType));
            }
            return true;
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }

    public enum Key { None = 0, Enter = 3 }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key) { Key = key; }
        public Key Key { get; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs { }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Ink
{
    /// <summary>Ink stroke; nothing of ink is used.</summary>
    public class Stroke { }
}

namespace System.Windows.Documents
{
    /// <summary>Line break in rich text; nothing of it is used.</summary>
    public class LineBreak { }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// contentType is dropped here, whereas Silverlight keeps it in a ContentType property.
        /// </summary>
        public StreamResourceInfo(IO.Stream stream, string contentType) { Stream = stream; }
        public IO.Stream Stream { get; }
    }
}
