using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class SubjectPage : BaseContentPage
    {
    }
}
