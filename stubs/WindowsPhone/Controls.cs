// Stand-in for Silverlight's controls on Windows Phone (System.Windows.Controls): no layout or
// drawing, only content, items, selection, text, checked states and the events a host raises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        /// <summary>
        /// Always returns true here, whereas Silverlight returns false when the control cannot take
        /// focus.
        /// </summary>
        public bool Focus() { return true; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object content;
        public object Content
        {
            get { return content; }
            set
            {
                RemoveVisualChild(content as UIElement);
                content = value;
                AddVisualChild(value as UIElement);
            }
        }
    }

    public class UserControl : ContentControl { }

    public class ElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;
        internal ElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            // Only insertion is tracked here: a child removed or replaced in this collection keeps
            // its place in VisualChildren and its parent, whereas Silverlight detaches it.
            owner.AddVisualChild(item);
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new ElementCollection(this); }
        public ElementCollection Children { get; }
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        private string text = string.Empty;
        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; OnUserChanged("Text"); }
        }
    }

    public class Image : FrameworkElement
    {
        private ImageSource source;
        public ImageSource Source
        {
            get { return source; }
            set
            {
                source = value;
                var bitmap = value as Media.Imaging.BitmapImage;
                if (bitmap != null) bitmap.ImageFailed += (s, e) => ImageFailed?.Invoke(this, e);
            }
        }

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void RaiseClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class HyperlinkButton : ButtonBase { }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnUserChanged("IsChecked");
                // A null value raises Unchecked here, whereas Silverlight raises its Indeterminate
                // event instead.
                if (value == true) OnChecked();
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }

        protected virtual void OnChecked() { }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        /// <summary>Checking one button unchecks the others of its group under the same parent.</summary>
        protected override void OnChecked()
        {
            // Only siblings under the same parent are searched, even when GroupName is set,
            // whereas Silverlight lets a named group span the whole visual tree.
            if (VisualParent == null) return;
            foreach (var other in VisualParent.VisualChildren)
                if (other != this && other is RadioButton radio && radio.GroupName == GroupName)
                    radio.IsChecked = false;
        }
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }

        /// <summary>No layout: the content is measured in item rows, one a realized item.</summary>
        public double ScrollableHeight { get { return VisualChildren.Count; } }

        /// <summary>
        /// The offset is stored as given, with none of the clamping to 0 through ScrollableHeight
        /// that Silverlight applies.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
    }

    public class ContentPresenter : ContentControl { }

    public class ItemContainerGenerator
    {
        private readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        public DependencyObject ContainerFromIndex(int index)
        {
            var containers = owner.Containers;
            return index >= 0 && index < containers.Count ? containers[index] : null;
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        private bool regenerationQueued;
        internal readonly List<UIElement> Containers = new List<UIElement>();
        internal readonly List<object> Realized = new List<object>();

        public ItemsControl()
        {
            ItemContainerGenerator = new ItemContainerGenerator(this);
            Items.CollectionChanged += (s, e) => Regenerate();
        }

        /// <summary>
        /// Items stays apart from ItemsSource here: unlike in Silverlight, it neither mirrors a
        /// bound source nor becomes read-only once one is set.
        /// </summary>
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        private DataTemplate itemTemplate;
        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; Regenerate(); }
        }
        public ItemContainerGenerator ItemContainerGenerator { get; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource == value) return;
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= SourceChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged changing) changing.CollectionChanged += SourceChanged;
                Regenerate();
                OnItemsSourceChanged();
            }
        }

        /// <summary>As on the phone, a bound collection may change only on the UI thread; the items are realized again after the change.</summary>
        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess()) throw new UnauthorizedAccessException("Invalid cross-thread access.");
            lock (Containers)
            {
                if (regenerationQueued) return;
                regenerationQueued = true;
            }
            // Until the host runs the dispatcher queue, Realized, ContainerFromIndex and
            // SelectedItem still show the old items, whereas Silverlight updates its containers
            // during the change itself.
            Dispatcher.BeginInvoke(Regenerate);
        }

        internal virtual UIElement ItemsHost { get { return this; } }

        internal virtual void OnItemsSourceChanged() { }

        protected virtual ContentControl CreateContainer() { return new ContentPresenter(); }

        internal void Regenerate()
        {
            lock (Containers) regenerationQueued = false;
            var items = new List<object>();
            if (itemsSource is IList list)
                for (int i = 0; i < list.Count; i++) items.Add(list[i]);
            else if (itemsSource != null)
                foreach (var item in itemsSource) items.Add(item);
            else
                items.AddRange(Items);

            foreach (var old in Containers) ItemsHost.RemoveVisualChild(old);
            Containers.Clear();
            Realized.Clear();
            foreach (var item in items)
            {
                // Any UIElement item serves as its own container, even in a ListBox, which in
                // Silverlight wraps every item that is not a ListBoxItem.
                UIElement container = item as UIElement;
                if (container == null)
                {
                    var wrapper = CreateContainer();
                    wrapper.DataContext = item;
                    wrapper.Content = ItemTemplate != null ? ItemTemplate.LoadContent() : new TextBlock { Text = Convert.ToString(item) };
                    container = wrapper;
                }
                Containers.Add(container);
                Realized.Add(item);
                ItemsHost.AddVisualChild(container);
            }
            OnItemsRealized();
        }

        internal virtual void OnItemsRealized() { }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; }
        public IList AddedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= Realized.Count) value = -1;
                if (selectedIndex == value) return;
                object removed = SelectedItem;
                selectedIndex = value;
                OnUserChanged("SelectedIndex");
                OnUserChanged("SelectedItem");
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                    removed == null ? new object[0] : new[] { removed },
                    value == -1 ? new object[0] : new[] { SelectedItem }));
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Realized.Count ? Realized[selectedIndex] : null; }
            set { SelectedIndex = Realized.IndexOf(value); }
        }

        internal override void OnItemsRealized()
        {
            if (selectedIndex >= Realized.Count) SelectedIndex = -1;
        }

        /// <summary>A new items source clears the selection, raising SelectionChanged.</summary>
        internal override void OnItemsSourceChanged() { SelectedIndex = -1; }
    }

    public class ListBoxItem : ContentControl { }

    public class ListBox : Selector
    {
        private readonly ScrollViewer scrollViewer = new ScrollViewer();

        public ListBox() { AddVisualChild(scrollViewer); }

        internal override UIElement ItemsHost { get { return scrollViewer; } }

        protected override ContentControl CreateContainer() { return new ListBoxItem(); }
    }
}
