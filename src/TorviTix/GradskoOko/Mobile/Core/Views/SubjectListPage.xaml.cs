/*
 * Code-behind for a page whose XAML layout is compiled at build time and adds no logic.
 */
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectListPage : BaseContentPage
    {
        public SubjectListPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
