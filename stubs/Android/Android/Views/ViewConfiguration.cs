// Stands in for Android.Views.ViewConfiguration of Mono.Android: Android's touch constants at this stand-in's density.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/ViewConfiguration", DoNotGenerateAcw = true)]
	public class ViewConfiguration : Java.Lang.Object
	{
		readonly float density;

		ViewConfiguration (float density)
		{
			this.density = density;
		}

		/// <summary>
		/// A new object comes back on each call, where Android caches one per density.
		/// </summary>
		public static ViewConfiguration Get (Context context) => new ViewConfiguration (context.Resources.DisplayMetrics.Density);

		public int ScaledTouchSlop => (int) (8 * density + 0.5f);
		public int ScaledDoubleTapSlop => (int) (100 * density + 0.5f);
		public int ScaledMinimumFlingVelocity => (int) (50 * density + 0.5f);
		public int ScaledMaximumFlingVelocity => (int) (8000 * density + 0.5f);
		public static int LongPressTimeout => 500;
		public static int TapTimeout => 100;
		public static int DoubleTapTimeout => 300;
	}
}
