/*
 * Code-behind for a XAML resource dictionary, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Resources
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Colors : ResourceDictionary
	{
		public Colors()
		{
			// Loads the resource entries declared in the paired XAML markup.
			InitializeComponent();
		}
	}
}
