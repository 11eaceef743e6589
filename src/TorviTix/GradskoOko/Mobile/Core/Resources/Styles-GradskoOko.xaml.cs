/*
 * Code-behind for a resource dictionary whose styles are defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorviTix.GradskoOko.Mobile.Core.Resources
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Styles : ResourceDictionary
	{
		public Styles ()
		{
			// Loads the XAML-declared resources; without it the dictionary stays empty.
			InitializeComponent ();
		}
	}
}
