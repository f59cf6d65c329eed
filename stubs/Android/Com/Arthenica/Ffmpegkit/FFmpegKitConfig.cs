// Stands in for Com.Arthenica.Ffmpegkit.FFmpegKitConfig (FFmpegKit for Android): the signals ffmpeg leaves alone.
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Arthenica.Ffmpegkit
{
	[Register ("com/arthenica/ffmpegkit/FFmpegKitConfig", DoNotGenerateAcw = true)]
	public class FFmpegKitConfig : Java.Lang.Object
	{
		static readonly HashSet<Signal> s_ignored = new HashSet<Signal> ();

		public static void IgnoreSignal (Signal signal)
		{
			lock (s_ignored)
				s_ignored.Add (signal);
		}
	}
}
