// Stands in for AndroidX.Core.View.ViewCompat (Xamarin.AndroidX.Core).
using Android.Runtime;

namespace AndroidX.Core.View
{
	[Register ("androidx/core/view/ViewCompat", DoNotGenerateAcw = true)]
	public class ViewCompat : Java.Lang.Object
	{
		public static void SetElevation (Android.Views.View view, float elevation) => view.Elevation = elevation;

		public static float GetElevation (Android.Views.View view) => view.Elevation;
	}
}
