/*
 * Declares a Xamarin.Forms page whose constructor builds its interface from compiled XAML, taking
 * shared page behavior from BaseContentPage.
 */
using TorviTix.GradskoOko.Mobile.Core.Controls;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolvePage : BaseContentPage
    {
        public SolvePage()
        {
            // Loads the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
