namespace TorviTix.GradskoOko.Mobile.Core.Views.Base {
    public partial class BaseContentPage {
        public BaseContentPage() {
            // Loads the markup from BaseContentPage.xaml; elements declared there stay unset
            // without this call.
            InitializeComponent();
        }
    }
}
