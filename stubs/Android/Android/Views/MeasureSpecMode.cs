// Stands in for Android.Views.MeasureSpecMode of Mono.Android.
namespace Android.Views
{
	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}
}
