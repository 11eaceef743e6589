/*
 * A view compiled from XAML that exposes a version string and an eye-visibility flag as bindable
 * properties for its markup and callers to bind to; the constructor loads the markup and then
 * makes the eye visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradskoOkoBackgroundView : ContentView
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way by default, so a bound source also
        /// receives values set on the view.
        /// </summary>
        public static readonly BindableProperty VersionProperty = BindableProperty.Create(
            nameof(Version),
            typeof(string),
            typeof(GradskoOkoBackgroundView),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// No default is given, so the flag starts at false.
        /// </summary>
        public static readonly BindableProperty IsEyeVisibleProperty = BindableProperty.Create(
           nameof(IsEyeVisible),
           typeof(bool),
           typeof(GradskoOkoBackgroundView));

        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }


        public bool IsEyeVisible
        {
            get => (bool)GetValue(IsEyeVisibleProperty);
            set => SetValue(IsEyeVisibleProperty, value);
        }

        public GradskoOkoBackgroundView()
        {
            InitializeComponent();
            // Overrides the false default so that the eye starts visible.
            IsEyeVisible = true;
        }

    }
}
