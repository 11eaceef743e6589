/*
 * Code-behind whose constructor builds the page from its XAML markup.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Views.Base {
    public partial class BaseTabbedPage {
        public BaseTabbedPage() {
            InitializeComponent();
        }
    }
}
