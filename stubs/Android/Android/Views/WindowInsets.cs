// Stands in for Android.Views.WindowInsets of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/WindowInsets", DoNotGenerateAcw = true)]
	public sealed class WindowInsets : Java.Lang.Object
	{
		internal WindowInsets (int left, int top, int right, int bottom)
		{
			SystemWindowInsetLeft = left;
			SystemWindowInsetTop = top;
			SystemWindowInsetRight = right;
			SystemWindowInsetBottom = bottom;
		}

		public int SystemWindowInsetLeft { get; }
		public int SystemWindowInsetTop { get; }
		public int SystemWindowInsetRight { get; }
		public int SystemWindowInsetBottom { get; }
	}
}
