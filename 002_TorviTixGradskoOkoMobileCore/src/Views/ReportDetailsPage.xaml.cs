using TorviTix.GradskoOko.Mobile.Core.Views.Base;

namespace TorviTix.GradskoOko.Mobile.Core.Views {
    public partial class ReportDetailsPage : BaseContentPage {
        public ReportDetailsPage() {
            // The base constructor has already loaded its markup; this applies the layout of this
            // page.
            InitializeComponent();
        }
    }
}
