// Stands in for Android.Widget.Orientation of Mono.Android.
namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}
}
