// Stand-in for the Windows Phone runtime (Silverlight): the element tree, with DataContext
// inheritance, bindings, names, Tap and the controls that the app's pages and faces use. No layout
// is done and nothing is drawn: ActualWidth and ActualHeight stay 0.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public class UIElement
    {
        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap(GestureEventArgs Args)
        {
            Tap?.Invoke(this, Args);
        }
    }

    public class FrameworkElement : UIElement
    {
        private object _DataContext;
        private bool HasDataContext;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal Dictionary<string, object> NameScope;
        internal double Left, Top;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double ActualWidth { get { return 0; } }
        public double ActualHeight { get { return 0; } }
        public FrameworkElement Parent { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event EventHandler<RoutedEventArgs> Loaded;

        public object DataContext
        {
            get { return HasDataContext ? _DataContext : Parent?.DataContext; }
            set
            {
                _DataContext = value;
                HasDataContext = true;
                Refresh();
            }
        }

        public object FindName(string Name)
        {
            for (var Element = this; Element != null; Element = Element.Parent)
                if (Element.NameScope != null && Element.NameScope.TryGetValue(Name, out var Found))
                    return Found;
            return null;
        }

        /// <summary>
        /// The elements below this one in the tree.
        /// </summary>
        internal virtual IEnumerable<FrameworkElement> Elements { get { return Enumerable.Empty<FrameworkElement>(); } }

        internal void Adopt(object Child)
        {
            var Element = Child as FrameworkElement;
            if (Element != null)
            {
                Element.Parent = this;
                if (!Element.HasDataContext)
                    Element.Refresh();
            }
        }

        /// <summary>
        /// Re-reads every binding here and below, after the DataContext they see changed.
        /// </summary>
        internal void Refresh()
        {
            foreach (var Binding in Bindings)
                Binding.Refresh();
            foreach (var Element in Elements.Where(E => !E.HasDataContext))
                Element.Refresh();
        }

        /// <summary>
        /// Stops every binding here and below, for an element tree that is thrown away.
        /// </summary>
        internal void Detach()
        {
            foreach (var Binding in Bindings)
                Binding.Detach();
            foreach (var Element in Elements)
                Element.Detach();
        }

        /// <summary>
        /// Hands a value that the user changed back to a two-way binding's source.
        /// </summary>
        internal void ValueChanged(string Property, object Value)
        {
            foreach (var Binding in Bindings.Where(B => B.Property.Name == Property))
                Binding.WriteBack(Value);
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement Owner;

        internal UIElementCollection(FrameworkElement Owner) { this.Owner = Owner; }

        /// <summary>
        /// Only insertion sets Parent here. Setting Children[i] or removing a child leaves Parent
        /// as it was. A child that already has a parent is taken over without error, while it stays
        /// in its old collection. Silverlight sets or clears Parent in each of these cases, and it
        /// throws when the child already belongs to another element.
        /// </summary>
        protected override void InsertItem(int Index, UIElement Item)
        {
            base.InsertItem(Index, Item);
            Owner.Adopt(Item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        internal override IEnumerable<FrameworkElement> Elements { get { return Children.OfType<FrameworkElement>(); } }
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
    }

    public class Canvas : Panel
    {
        public Brush Background { get; set; }
        public static void SetLeft(UIElement Element, double Length) { ((FrameworkElement)Element).Left = Length; }
        public static void SetTop(UIElement Element, double Length) { ((FrameworkElement)Element).Top = Length; }
        public static double GetLeft(UIElement Element) { return ((FrameworkElement)Element).Left; }
        public static double GetTop(UIElement Element) { return ((FrameworkElement)Element).Top; }
    }

    public class ContentControl : FrameworkElement
    {
        private object _Content;

        public object Content
        {
            get { return _Content; }
            set
            {
                _Content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<FrameworkElement> Elements { get { return new[] { Content }.OfType<FrameworkElement>(); } }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class UserControl : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public Brush Foreground { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        private string _Text = "";

        public string Text
        {
            get { return _Text; }
            // Every set writes back to a two-way binding at once, including a set from code. By
            // default Silverlight's TextBox updates the source only when it loses focus.
            set
            {
                _Text = value;
                ValueChanged("Text", value);
            }
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ItemsControl : FrameworkElement
    {
        private IEnumerable _ItemsSource;

        public ItemsControl()
        {
            Items = new ObservableCollection<object>();
            Items.CollectionChanged += (Sender, Args) => Generate();
        }

        public ObservableCollection<object> Items { get; private set; }
        public DataTemplate ItemTemplate { get; set; }
        /// <summary>
        /// One element per shown item, made from ItemTemplate with the item as its DataContext.
        /// </summary>
        internal List<FrameworkElement> ItemElements = new List<FrameworkElement>();

        public IEnumerable ItemsSource
        {
            get { return _ItemsSource; }
            set
            {
                if (_ItemsSource is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)_ItemsSource).CollectionChanged -= ItemsSourceChanged;
                _ItemsSource = value;
                if (value is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)value).CollectionChanged += ItemsSourceChanged;
                Generate();
            }
        }

        /// <summary>
        /// Shows ItemsSource when it is set and Items otherwise, with no error when both hold
        /// items. Silverlight throws InvalidOperationException if ItemsSource is set while Items is
        /// not empty, or if Items is changed while ItemsSource is set.
        /// </summary>
        internal List<object> Shown { get { return (ItemsSource ?? Items).Cast<object>().ToList(); } }

        internal override IEnumerable<FrameworkElement> Elements { get { return ItemElements; } }

        private void ItemsSourceChanged(object Sender, NotifyCollectionChangedEventArgs Args)
        {
            Generate();
        }

        private void Generate()
        {
            foreach (var Element in ItemElements)
                Element.Detach();
            ItemElements = new List<FrameworkElement>();
            foreach (var Item in Shown)
            {
                var Element = ItemTemplate != null ? ItemTemplate.LoadContent() : new TextBlock { Text = Item?.ToString() };
                Element.DataContext = Item;
                ItemElements.Add(Element);
                Adopt(Element);
            }
            ItemsChanged();
        }

        internal virtual void ItemsChanged()
        {
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList RemovedItems, IList AddedItems) { this.RemovedItems = RemovedItems; this.AddedItems = AddedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    /// <summary>
    /// No layout is done, so there is nothing to update or scroll.
    /// </summary>
    public class ListBox : Primitives.Selector
    {
        public void UpdateLayout()
        {
        }

        public void ScrollIntoView(object Item)
        {
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// SelectedIndex and SelectedItem kept in step, items matched by Equals.
    /// </summary>
    public class Selector : ItemsControl
    {
        private int _SelectedIndex = -1;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                if (value == _SelectedIndex)
                    return;
                var Removed = SelectedItem;
                _SelectedIndex = value;
                ValueChanged("SelectedItem", SelectedItem);
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                    Removed == null ? new object[0] : new[] { Removed },
                    SelectedItem == null ? new object[0] : new[] { SelectedItem }));
            }
        }

        public object SelectedItem
        {
            get
            {
                var Items = Shown;
                return SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
            }
            set { SelectedIndex = Shown.IndexOf(value); }
        }

        /// <summary>
        /// An index past the new end becomes -1, with no SelectionChanged and no write-back. An
        /// index still in range is kept even when a different item now sits there. Silverlight's
        /// Selector clears the selection and raises SelectionChanged when the selected item leaves
        /// the list.
        /// </summary>
        internal override void ItemsChanged()
        {
            if (SelectedIndex >= Shown.Count)
                _SelectedIndex = -1;
        }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public Brush Fill { get; set; }
    }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public class Ellipse : Shape
    {
    }

    public class Rectangle : Shape
    {
    }
}
