#pragma warning disable 1591

namespace FieldApp.droid {
	public partial class Resource {
		
		public partial class Drawable {
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}

	}
}
#pragma warning restore 1591
