// Stands in for Android.Print.PrintAttributes of Mono.Android (imported by the Droid code; no printing here).
using Android.Runtime;

namespace Android.Print
{
	[Register ("android/print/PrintAttributes", DoNotGenerateAcw = true)]
	public sealed class PrintAttributes : Java.Lang.Object
	{
		public const int ColorModeMonochrome = 1;
		public const int ColorModeColor = 2;
	}
}
