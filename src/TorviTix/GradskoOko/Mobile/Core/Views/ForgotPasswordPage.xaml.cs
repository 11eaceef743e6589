/*
 * Code-behind for a compiled-XAML page built on BaseScrollableContentPage, with naming-style
 * warnings silenced for the file.
 */
#pragma warning disable IDE1006 // Naming Styles

using Xamarin.Forms.Xaml;

using TorviTix.GradskoOko.Mobile.Core.Views.Base;


using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Controls;
using TorviTix.GradskoOko.Mobile.Core.Controls.Entries;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BaseScrollableContentPage
    {
        #region .ctor
        public ForgotPasswordPage()
        {
            // Builds the controls declared in the paired XAML, so code using named elements must
            // run after this call.
            this.InitializeComponent();
        }
        #endregion
    }
}
