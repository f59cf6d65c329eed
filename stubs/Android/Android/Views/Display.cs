// Stands in for Android.Views.Display of Mono.Android: a phone screen of 1080 x 1920 pixels at 420 dpi, upright.
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Register ("android/view/Display", DoNotGenerateAcw = true)]
	public sealed class Display : Java.Lang.Object
	{
		internal Display ()
		{
		}

		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;

		public int DisplayId => 0;

		public void GetSize (Point outSize) => outSize.Set (1080, 1920);

		public void GetRealSize (Point outSize) => GetSize (outSize);

		public void GetMetrics (DisplayMetrics outMetrics) => outMetrics.SetToDefaults ();

		public void GetRealMetrics (DisplayMetrics outMetrics) => outMetrics.SetToDefaults ();
	}
}
