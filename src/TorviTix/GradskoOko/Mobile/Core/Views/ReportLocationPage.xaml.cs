/*
 * Code-behind page deriving from BaseContentPage; its constructor only builds the XAML-declared
 * content.
 */
using TorviTix.GradskoOko.Mobile.Core.Views.Base;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class ReportLocationPage : BaseContentPage
    {
        public ReportLocationPage()
        {
            InitializeComponent();
        }
    }
}
