// Stand-in for Xamarin.CommunityToolkit (UI.Views): TabView, TabViewItem, TabStripPlacement. Only the members GradskoOko calls.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    /// <summary>
    /// A tab strip (the items, drawn by their ControlTemplate, over TabStripBackgroundView) and a
    /// content area that shows the selected item's Content. A tap on an item selects it.
    /// </summary>
    public class TabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TabView)b).UpdateSelection());

        public static readonly BindableProperty TabStripPlacementProperty =
            BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top, propertyChanged: (b, o, n) => ((TabView)b).UpdatePlacement());

        public static readonly BindableProperty TabStripBackgroundViewProperty =
            BindableProperty.Create(nameof(TabStripBackgroundView), typeof(View), typeof(TabView), propertyChanged: (b, o, n) => ((TabView)b).Rebuild());

        private readonly Grid _root = new Grid { RowSpacing = 0 };
        private readonly Grid _strip = new Grid { ColumnSpacing = 0 };
        private readonly Grid _contentArea = new Grid();

        public TabView()
        {
            TabItems.CollectionChanged += OnTabItemsChanged;
            _root.Children.Add(_strip);
            _root.Children.Add(_contentArea);
            UpdatePlacement();
            Content = _root;
        }

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabStripPlacement TabStripPlacement
        {
            get => (TabStripPlacement)GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }

        public View TabStripBackgroundView
        {
            get => (View)GetValue(TabStripBackgroundViewProperty);
            set => SetValue(TabStripBackgroundViewProperty, value);
        }

        private void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TabViewItem item in e.OldItems)
                {
                    item.ContentChanged -= Rebuild;
                }
            }

            if (e.NewItems != null)
            {
                foreach (TabViewItem item in e.NewItems)
                {
                    item.ContentChanged += Rebuild;
                }
            }

            Rebuild();
        }

        /// <summary>
        /// Lays the items out again: one star column each in the strip, and every Content stacked
        /// in the content area (so all of them keep the page's binding context) with only the
        /// selected one visible.
        /// </summary>
        private void Rebuild()
        {
            _strip.Children.Clear();
            _strip.ColumnDefinitions.Clear();
            _contentArea.Children.Clear();

            for (int i = 0; i < TabItems.Count; i++)
            {
                TabViewItem item = TabItems[i];
                _strip.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                if (item.GestureRecognizers.Count == 0)
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => SelectedIndex = TabItems.IndexOf((TabViewItem)s);
                    item.GestureRecognizers.Add(tap);
                }

                Grid.SetColumn(item, i);
                // The stub gives no default ControlTemplate, so an item without one draws an empty
                // header. The toolkit's TabViewItem comes with a default header built from its
                // properties, such as its Icon and Text.
                _strip.Children.Add(item);
                if (item.Content != null)
                {
                    // All contents are stacked in one Grid and only shown or hidden, so there is
                    // no swiping or animated move between tabs. The toolkit's TabView shows the
                    // contents in a CarouselView, which can be swiped.
                    _contentArea.Children.Add(item.Content);
                }
            }

            if (TabStripBackgroundView != null)
            {
                Grid.SetColumnSpan(TabStripBackgroundView, Math.Max(1, TabItems.Count));
                _strip.Children.Insert(0, TabStripBackgroundView);
            }

            UpdateSelection();
        }

        private void UpdateSelection()
        {
            for (int i = 0; i < TabItems.Count; i++)
            {
                TabViewItem item = TabItems[i];
                item.SetIsSelected(i == SelectedIndex);
                if (item.Content != null)
                {
                    item.Content.IsVisible = item.IsSelected;
                }
            }
        }

        private void UpdatePlacement()
        {
            bool top = TabStripPlacement == TabStripPlacement.Top;
            _root.RowDefinitions.Clear();
            _root.RowDefinitions.Add(new RowDefinition { Height = top ? GridLength.Auto : GridLength.Star });
            _root.RowDefinitions.Add(new RowDefinition { Height = top ? GridLength.Star : GridLength.Auto });
            Grid.SetRow(_strip, top ? 0 : 1);
            Grid.SetRow(_contentArea, top ? 1 : 0);
        }
    }

    /// <summary>
    /// One tab: its header is drawn by its ControlTemplate, which binds CurrentIcon and
    /// CurrentBadgeBackgroundColor (the selected or the plain values, following IsSelected).
    /// </summary>
    public class TabViewItem : TemplatedView
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(TabViewItem), propertyChanged: OnStateChanged);

        public static readonly BindableProperty IconSelectedProperty =
            BindableProperty.Create(nameof(IconSelected), typeof(ImageSource), typeof(TabViewItem), propertyChanged: OnStateChanged);

        public static readonly BindableProperty BadgeBackgroundColorProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: OnStateChanged);

        public static readonly BindableProperty BadgeBackgroundColorSelectedProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColorSelected), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: OnStateChanged);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(TabViewItem), propertyChanged: (b, o, n) => ((TabViewItem)b).ContentChanged?.Invoke());

        private static readonly BindablePropertyKey IsSelectedPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false, propertyChanged: OnStateChanged);

        private static readonly BindablePropertyKey CurrentIconPropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentIcon), typeof(ImageSource), typeof(TabViewItem), null);

        private static readonly BindablePropertyKey CurrentBadgeBackgroundColorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentBadgeBackgroundColor), typeof(Color), typeof(TabViewItem), Color.Default);

        public static readonly BindableProperty IsSelectedProperty = IsSelectedPropertyKey.BindableProperty;

        public static readonly BindableProperty CurrentIconProperty = CurrentIconPropertyKey.BindableProperty;

        public static readonly BindableProperty CurrentBadgeBackgroundColorProperty = CurrentBadgeBackgroundColorPropertyKey.BindableProperty;

        internal event Action ContentChanged;

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ImageSource IconSelected
        {
            get => (ImageSource)GetValue(IconSelectedProperty);
            set => SetValue(IconSelectedProperty, value);
        }

        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set => SetValue(BadgeBackgroundColorProperty, value);
        }

        public Color BadgeBackgroundColorSelected
        {
            get => (Color)GetValue(BadgeBackgroundColorSelectedProperty);
            set => SetValue(BadgeBackgroundColorSelectedProperty, value);
        }

        /// <summary>
        /// The view the TabView shows while this item is selected.
        /// </summary>
        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsSelected => (bool)GetValue(IsSelectedProperty);

        public ImageSource CurrentIcon => (ImageSource)GetValue(CurrentIconProperty);

        public Color CurrentBadgeBackgroundColor => (Color)GetValue(CurrentBadgeBackgroundColorProperty);

        internal void SetIsSelected(bool value) => SetValue(IsSelectedPropertyKey, value);

        private static void OnStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (TabViewItem)bindable;
            // A selected item without its own selected icon keeps the plain one.
            item.SetValue(CurrentIconPropertyKey, item.IsSelected ? item.IconSelected ?? item.Icon : item.Icon);
            item.SetValue(CurrentBadgeBackgroundColorPropertyKey, item.IsSelected ? item.BadgeBackgroundColorSelected : item.BadgeBackgroundColor);
        }
    }
}
