/*
 * Background view that carries a Version text as a bindable property; its code only loads the
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlavoOkoBackgroundView : ContentView
    {
        /// <summary>
        /// Binds TwoWay by default, so a binding that gives no mode also writes changes back to its
        /// source.
        /// </summary>
        public static readonly BindableProperty VersionProperty = BindableProperty.Create(
            nameof(Version),
            typeof(string),
            typeof(PlavoOkoBackgroundView),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }

        public PlavoOkoBackgroundView()
        {
            InitializeComponent();
        }
    }
}
