/*
 * Code-behind for a XAML page compiled at build time; it only loads its markup onto the base page.
 */
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : BaseScrollableContentPage
    {
        public RegistrationPage()
        {
            // Named XAML elements stay null until this call builds the page from its markup.
            InitializeComponent();
        }
    }
}
