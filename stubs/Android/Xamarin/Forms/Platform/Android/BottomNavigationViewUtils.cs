// Stands in for Xamarin.Forms.Platform.Android.BottomNavigationViewUtils: shift mode of a bottom bar (labels shown
// always or for the selected item only).
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;

namespace Xamarin.Forms.Platform.Android
{
	public static class BottomNavigationViewUtils
	{
		public static void SetShiftMode (this BottomNavigationView bottomNavigationView, bool enableShiftMode, bool enableItemShiftMode)
		{
			bottomNavigationView.LabelVisibilityMode = enableShiftMode ? NavigationBarView.LabelVisibilitySelected : NavigationBarView.LabelVisibilityLabeled;
		}
	}
}
