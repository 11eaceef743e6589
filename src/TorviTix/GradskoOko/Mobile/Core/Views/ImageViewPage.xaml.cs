/*
 * Code-behind for a compiled XAML page that only loads its markup and inherits the rest from
 * BaseContentPage.
 */
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewPage : BaseContentPage
    {
        public ImageViewPage()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
