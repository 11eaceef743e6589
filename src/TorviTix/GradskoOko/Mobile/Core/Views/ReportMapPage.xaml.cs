/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportMapPage : ContentPage
    {
        public ReportMapPage()
        {
            // Builds the XAML-defined elements; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
