// Stands in for Android.OS.SystemClock of Mono.Android.
using System.Diagnostics;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/SystemClock", DoNotGenerateAcw = true)]
	public sealed class SystemClock : Java.Lang.Object
	{
		/// <summary>Milliseconds since this machine started.</summary>
		public static long ElapsedRealtime () => System.Environment.TickCount64;

		public static long UptimeMillis () => System.Environment.TickCount64;
	}
}
