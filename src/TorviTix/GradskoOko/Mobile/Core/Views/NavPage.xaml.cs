/*
 * Each time the page appears, it reads the application's "Accent" resource and applies it as the
 * main navigation page's bar background, with white bar text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class NavPage : Xamarin.Forms.NavigationPage
    {
        public NavPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The unboxing cast below expects "Accent" to hold a Color.
            Application.Current.Resources.TryGetValue("Accent", out object accent);
            Color acc = (Color)accent;
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = acc;
            ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
        }
    }
}
