#pragma warning disable 1591

namespace TorviTix.GradskoOko.Mobile.Droid {
	
	
	/// <summary>
	/// Class containing all references to resources in the
	/// project.
	/// </summary>
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
