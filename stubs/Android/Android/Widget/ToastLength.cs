// Stands in for Android.Widget.ToastLength of Mono.Android.
namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}
}
