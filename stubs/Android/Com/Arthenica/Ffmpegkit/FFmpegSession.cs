// Stands in for Com.Arthenica.Ffmpegkit.FFmpegSession (FFmpegKit for Android): one ffmpeg run, its return code and logs.
using System.Diagnostics;
using Android.Runtime;

namespace Com.Arthenica.Ffmpegkit
{
	[Register ("com/arthenica/ffmpegkit/FFmpegSession", DoNotGenerateAcw = true)]
	public class FFmpegSession : Java.Lang.Object
	{
		internal FFmpegSession (string [] arguments)
		{
			Arguments = arguments;
		}

		public string [] Arguments { get; }

		public ReturnCode ReturnCode { get; private set; }

		public string LogsAsString { get; private set; } = "";

		internal Process Process { get; set; }

		internal bool Cancelled { get; set; }

		internal void Finish (int code, string logs)
		{
			ReturnCode = new ReturnCode (code);
			LogsAsString = logs;
		}
	}
}
