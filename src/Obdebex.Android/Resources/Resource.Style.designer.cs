#pragma warning disable 1591

namespace Obdebex.Droid {
	
	
	/// <summary>
	/// Flat list of all resources. This is necessary since Xamarin.Android does not allow subclasses of Resource.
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
#pragma warning restore 1591
