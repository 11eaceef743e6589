/*
 * Header view for the filter page. It exposes the clear command, the clear button's label and the
 * close command as bindable properties, and its code does nothing but load the XAML.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls.Navbars
{
    /// <summary>
    /// The filter page's top bar: a clear button with ClearText on the left, close on the right.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterNavbar : ContentView
    {
        public static readonly BindableProperty ClearCommandProperty =
            BindableProperty.Create(nameof(ClearCommand), typeof(ICommand), typeof(FilterNavbar));

        /// <summary>
        /// Defaults to an empty string rather than null, so the label has text to show before the
        /// page supplies one.
        /// </summary>
        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(FilterNavbar), string.Empty);

        /// <summary>
        /// This property is registered on FilterNavbar, so it is a separate property from
        /// CustomNavBar's CloseCommandProperty, even though both have the same name.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(FilterNavbar));

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public string ClearText
        {
            get => (string)GetValue(ClearTextProperty);
            set => SetValue(ClearTextProperty, value);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public FilterNavbar()
        {
            InitializeComponent();
        }
    }
}
