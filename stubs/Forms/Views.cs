// Stand-in for Xamarin.Forms views: elements, layouts, Label, Button, Image, ListView, cells and value types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        private Element _parent;

        public Element Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                if (!ContextSet)
                    SetContext(value?.BindingContext);
            }
        }

        internal virtual IEnumerable<Element> LogicalChildren
        {
            get { yield break; }
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren)
                if (child != null && !child.ContextSet)
                    child.SetContext(BindingContext);
        }
    }

    // A list whose items get the owner as their parent.
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        private readonly Element _owner;

        internal ElementCollection(Element owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Parent = _owner;
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public Color BackgroundColor { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;

        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage)
                        return ((NavigationPage)e).Proxy;
                return Application.Current.Proxy;
            }
        }
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public Thickness Margin { get; set; }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        public IList<T> Children { get; protected set; }

        protected Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { return Children; }
        }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public class Grid : Layout<View>
    {
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public new IGridList<View> Children { get; }

        public Grid()
        {
            base.Children = Children = new GridList(this);
        }

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(T view, int left, int top);
        }

        private class GridList : ElementCollection<View>, IGridList<View>
        {
            public GridList(Element owner) : base(owner)
            {
            }

            /// <summary>
            /// The left and top arguments are ignored here, so every child is only appended.
            /// Xamarin.Forms uses them to set the view's column and row in the grid.
            /// </summary>
            public void Add(View view, int left, int top)
            {
                Add(view);
            }
        }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public struct GridLength
    {
        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }
    public enum StackOrientation { Vertical, Horizontal }
    public enum TextAlignment { Start, Center, End }
    public enum FontAttributes { None, Bold, Italic }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
    }

    public struct Thickness
    {
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public static implicit operator Thickness(double uniformSize)
        {
            return new Thickness(uniformSize);
        }
    }

    public struct Color
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public Color(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color FromRgb(int r, int g, int b)
        {
            return new Color(r / 255.0, g / 255.0, b / 255.0);
        }

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color Red = new Color(1, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Color TextColor { get; set; }

        public event EventHandler Clicked;

        // What a tap on the button does.
        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }

    public class BoxView : View
    {
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect { get; set; }
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file)
        {
            return new FileImageSource { File = file };
        }

        public static ImageSource FromStream(Func<Stream> stream)
        {
            return new StreamImageSource { Stream = stream };
        }

        public static implicit operator ImageSource(string source)
        {
            // Any non-null string becomes a file source here, including a web address.
            // Xamarin.Forms turns an absolute URI that is not a file URI into a URI image source
            // instead.
            return source == null ? null : FromFile(source);
        }
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public static implicit operator FileImageSource(string file)
        {
            return file == null ? null : new FileImageSource { File = file };
        }
    }

    public class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }

        // The size of the loaded picture; the stream is read once, as a renderer does.
        internal long? Loaded;
    }

    public abstract class Cell : Element
    {
    }

    public class ViewCell : Cell
    {
        private View _view;

        public View View
        {
            get { return _view; }
            set
            {
                _view = value;
                _view.Parent = this;
            }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get { yield return _view; }
        }
    }

    public class DataTemplate
    {
        private readonly Type _type;

        public DataTemplate(Type type)
        {
            _type = type;
        }

        public object CreateContent()
        {
            return Activator.CreateInstance(_type);
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public object SelectedItem { get; }

        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ListView), null,
            (b, o, n) => ((ListView)b).SourceReplaced((IEnumerable)o, (IEnumerable)n));

        private readonly List<Cell> _cells = new List<Cell>();
        private readonly List<object> _items = new List<object>();
        private object _header;
        private object _selectedItem;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate { get; set; }
        public int RowHeight { get; set; } = -1;
        public Color SeparatorColor { get; set; }

        public object Header
        {
            get { return _header; }
            set
            {
                _header = value;
                if (value is Element)
                    ((Element)value).Parent = this;
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        // The rows as the screen shows them: one cell per item, the item as its context.
        internal IList<Cell> Cells
        {
            get { return _cells; }
        }

        internal IList<object> Items
        {
            get { return _items; }
        }

        internal override IEnumerable<Element> LogicalChildren
        {
            get
            {
                if (_header is Element)
                    yield return (Element)_header;
            }
        }

        private void SourceReplaced(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged)
                ((INotifyCollectionChanged)oldSource).CollectionChanged -= SourceChanged;
            if (newSource is INotifyCollectionChanged)
                ((INotifyCollectionChanged)newSource).CollectionChanged += SourceChanged;
            SourceChanged(newSource, null);
        }

        /// <summary>
        /// Any change to the source, of any kind, discards every cell and rebuilds one per item in
        /// order. Xamarin.Forms applies the change described by the event arguments to its
        /// templated items instead.
        /// </summary>
        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var cell in _cells)
                cell.BindingContext = null;
            _cells.Clear();
            _items.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                // A missing ItemTemplate makes this line throw a NullReferenceException.
                // Xamarin.Forms instead shows each item in a default text cell that uses the
                // item's ToString.
                var cell = (Cell)ItemTemplate.CreateContent();
                cell.Parent = this;
                cell.BindingContext = item;
                _cells.Add(cell);
                _items.Add(item);
            }
        }
    }
}
