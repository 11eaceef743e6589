/*
 * Exposes the bar's two commands, the visibility of both buttons and its background colour as
 * bindable properties for the hosting page to set or bind. The class holds no logic of its own
 * beyond loading the XAML.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    /// <summary>
    /// A top bar with a back button on the left and a close button on the right.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavBar : ContentView
    {
        public static readonly BindableProperty BackCommandProperty =
            BindableProperty.Create(nameof(BackCommand), typeof(ICommand), typeof(CustomNavBar));

        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(CustomNavBar));

        /// <summary>
        /// Both visibility flags default to false, so a page shows neither button unless it sets
        /// them.
        /// </summary>
        public static readonly BindableProperty IsBackVisibleProperty =
            BindableProperty.Create(nameof(IsBackVisible), typeof(bool), typeof(CustomNavBar));

        public static readonly BindableProperty IsCloseVisibleProperty =
            BindableProperty.Create(nameof(IsCloseVisible), typeof(bool), typeof(CustomNavBar));

        /// <summary>
        /// Transparent by default, so the page background shows through unless a colour is set.
        /// </summary>
        public static readonly BindableProperty BgColorProperty =
            BindableProperty.Create(nameof(BgColor), typeof(Color), typeof(CustomNavBar), Color.Transparent);

        /// <summary>
        /// Each wrapper only reads and writes its BindableProperty, so setting the property in code
        /// and binding it in XAML change the same value.
        /// </summary>
        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public bool IsBackVisible
        {
            get => (bool)GetValue(IsBackVisibleProperty);
            set => SetValue(IsBackVisibleProperty, value);
        }

        public bool IsCloseVisible
        {
            get => (bool)GetValue(IsCloseVisibleProperty);
            set => SetValue(IsCloseVisibleProperty, value);
        }

        public Color BgColor
        {
            get => (Color)GetValue(BgColorProperty);
            set => SetValue(BgColorProperty, value);
        }

        public CustomNavBar()
        {
            InitializeComponent();
        }
    }
}
