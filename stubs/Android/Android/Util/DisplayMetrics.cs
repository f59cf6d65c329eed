// Stands in for Android.Util.DisplayMetrics of Mono.Android: the screen of this stand-in (1080 x 1920 px, 420 dpi).
using Android.Runtime;

namespace Android.Util
{
	[Register ("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
	public class DisplayMetrics : Java.Lang.Object
	{
		public DisplayMetrics ()
		{
			SetToDefaults ();
		}

		public float Density { get; set; }
		public DisplayMetricsDensity DensityDpi { get; set; }
		public float ScaledDensity { get; set; }
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }

		public void SetToDefaults ()
		{
			// Android's SetToDefaults sets the pixel sizes to 0, while this stub sets a fixed
			// screen.
			Density = 2.625f;
			DensityDpi = (DisplayMetricsDensity) 420;
			ScaledDensity = 2.625f;
			WidthPixels = 1080;
			HeightPixels = 1920;
			Xdpi = Ydpi = 420;
		}
	}
}
