/*
 * Header view for the list pages, with a sort picker and a filter button driven through bindable
 * properties. Setting SortTitle rebuilds the picker's items as a one-string list. Setting
 * SelectedItem runs SelectedItemCommand with the chosen item, which is how a sort choice reaches
 * the view model. The other properties only hold values.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls.Navbars
{
    /// <summary>
    /// The list pages' top bar: back, a sort picker whose one choice is SortTitle, and a filter
    /// button marked while IsFilterIconVisible. IsFilterable false leaves only back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterSortNavbar : ContentView
    {
        public static readonly BindableProperty BackCommandProperty =
            BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(FilterSortNavbar));

        public static readonly BindableProperty FilterCommandProperty =
            BindableProperty.Create(nameof(FilterCommand), typeof(ICommand), typeof(FilterSortNavbar));

        public static readonly BindableProperty FilterTextProperty =
            BindableProperty.Create(nameof(FilterText), typeof(string), typeof(FilterSortNavbar), string.Empty);

        /// <summary>
        /// Starts false, so the filter marker stays hidden until the page sets it.
        /// </summary>
        public static readonly BindableProperty IsFilterIconVisibleProperty =
            BindableProperty.Create(nameof(IsFilterIconVisible), typeof(bool), typeof(FilterSortNavbar));

        /// <summary>
        /// The only flag here that defaults to true, so filtering is offered unless a page turns it
        /// off.
        /// </summary>
        public static readonly BindableProperty IsFilterableProperty =
            BindableProperty.Create(nameof(IsFilterable), typeof(bool), typeof(FilterSortNavbar), true);

        /// <summary>
        /// The chosen sort; choosing one runs SelectedItemCommand with it.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(FilterSortNavbar), null, BindingMode.TwoWay, propertyChanged: SelectedItemPropertyChanged);

        public static readonly BindableProperty SelectedItemCommandProperty =
            BindableProperty.Create(nameof(SelectedItemCommand), typeof(ICommand), typeof(FilterSortNavbar));

        public static readonly BindableProperty SortTitleProperty =
            BindableProperty.Create(nameof(SortTitle), typeof(string), typeof(FilterSortNavbar), string.Empty, propertyChanged: SortTitlePropertyChanged);

        /// <summary>
        /// Runs on every change of SelectedItem. That includes a value pushed in from the view
        /// model through the TwoWay binding, not only a pick by the user. Picking the same item
        /// again does not change the value, so the command does not run a second time.
        /// </summary>
        private static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var command = ((FilterSortNavbar)bindable).SelectedItemCommand;
            // Clearing the selection to null skips the command. The command is read when the
            // change happens, so if SelectedItemCommand is bound after SelectedItem already holds
            // a value, that value is not replayed.
            if (newValue != null && command != null && command.CanExecute(newValue))
            {
                command.Execute(newValue);
            }
        }

        /// <summary>
        /// Replaces ItemsSource with a new one-item list; for example, SortTitle "Date" gives a
        /// picker that lists only "Date". The default empty string does not trigger this callback,
        /// so the picker has no items until SortTitle is set to a different value.
        /// </summary>
        private static void SortTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FilterSortNavbar)bindable).SortPicker.ItemsSource = new List<string> { (string)newValue };
        }

        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public ICommand FilterCommand
        {
            get => (ICommand)GetValue(FilterCommandProperty);
            set => SetValue(FilterCommandProperty, value);
        }

        public string FilterText
        {
            get => (string)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        public bool IsFilterIconVisible
        {
            get => (bool)GetValue(IsFilterIconVisibleProperty);
            set => SetValue(IsFilterIconVisibleProperty, value);
        }

        public bool IsFilterable
        {
            get => (bool)GetValue(IsFilterableProperty);
            set => SetValue(IsFilterableProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand SelectedItemCommand
        {
            get => (ICommand)GetValue(SelectedItemCommandProperty);
            set => SetValue(SelectedItemCommandProperty, value);
        }

        public string SortTitle
        {
            get => (string)GetValue(SortTitleProperty);
            set => SetValue(SortTitleProperty, value);
        }

        public FilterSortNavbar()
        {
            InitializeComponent();
        }
    }
}
