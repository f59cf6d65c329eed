// Stands in for Android.Content.Res.Configuration of Mono.Android: a phone held upright.
using Android.Runtime;

namespace Android.Content.Res
{
	[Register ("android/content/res/Configuration", DoNotGenerateAcw = true)]
	public class Configuration : Java.Lang.Object
	{
		/// <summary>
		/// Starts as an upright phone, whereas a new Configuration on Android leaves these fields
		/// undefined.
		/// </summary>
		public Orientation Orientation { get; set; } = Orientation.Portrait;
		public int ScreenWidthDp { get; set; } = 411;
		public int ScreenHeightDp { get; set; } = 731;
		public int SmallestScreenWidthDp { get; set; } = 411;
		public float FontScale { get; set; } = 1;
		public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
	}
}
