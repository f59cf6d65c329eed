// Stands in for Android.Views.ViewStates of Mono.Android.
namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}
}
