/*
 * A page derived from BaseScrollableContentPage whose constructor only builds its XAML-declared
 * content.
 */
using TorviTix.GradskoOko.Mobile.Core.Views.Base;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
    public partial class FilterPage : BaseScrollableContentPage
    {
        public FilterPage()
        {
            InitializeComponent();
        }
    }
}
