// Stands in for Android.OS.Build of Mono.Android: the device this stand-in plays, Android 13 (API 33).
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Build", DoNotGenerateAcw = true)]
	public class Build : Java.Lang.Object
	{
		/// <summary>
		/// Fixed strings here, unlike Android, which reads these from the device's build.
		/// </summary>
		public static string Model => "Mono.Android stand-in";
		public static string Manufacturer => "stand-in";
		public static string Brand => "stand-in";
		public static string Device => "standin";
		public static string Product => "standin";

		[Register ("android/os/Build$VERSION", DoNotGenerateAcw = true)]
		public class VERSION : Java.Lang.Object
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
			public static string Release => "13";
			public static string Sdk => "33";
		}
	}
}
