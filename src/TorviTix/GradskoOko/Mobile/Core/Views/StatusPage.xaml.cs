/*
 * Xamarin.Forms page code-behind whose constructor only loads the page's XAML layout, which is
 * compiled at build time.
 */
using Xamarin.Forms;     
using TorviTix.GradskoOko.Mobile.Core.ViewModels;  
using Xamarin.Forms.Xaml;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{     
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class StatusPage : BaseContentPage
    { 
        public StatusPage()
        {
            // Builds the controls declared in XAML; named elements are null until this call runs.
            InitializeComponent(); 
        }
    }     
}
