// Stands in for Android.Util.Log of Mono.Android: log lines go to the standard error of this process.
using System;

namespace Android.Util
{
	public static class Log
	{
		static int Write (string level, string tag, string msg)
		{
			Console.Error.WriteLine ($"{level}/{tag}: {msg}");
			return msg?.Length ?? 0;
		}

		public static int Verbose (string tag, string msg) => Write ("V", tag, msg);
		public static int Debug (string tag, string msg) => Write ("D", tag, msg);
		public static int Info (string tag, string msg) => Write ("I", tag, msg);
		public static int Warn (string tag, string msg) => Write ("W", tag, msg);
		public static int Error (string tag, string msg) => Write ("E", tag, msg);
	}
}
