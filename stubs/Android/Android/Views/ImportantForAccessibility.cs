// Stands in for Android.Views.ImportantForAccessibility of Mono.Android.
namespace Android.Views
{
	public enum ImportantForAccessibility
	{
		Auto = 0,
		Yes = 1,
		No = 2,
		NoHideDescendants = 4,
	}
}
