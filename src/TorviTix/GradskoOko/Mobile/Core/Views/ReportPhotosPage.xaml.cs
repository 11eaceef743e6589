/*
 * Code-behind for a page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportPhotosPage
	{
		public ReportPhotosPage()
		{
			// Builds the page's elements from XAML before anything can use them.
			InitializeComponent();
		}
	}
}
