// Stands in for Java.Lang.JavaSystem (java.lang.System) of Mono.Android: the system properties of this stand-in.
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/System", DoNotGenerateAcw = true)]
	public sealed class JavaSystem : Object
	{
		static readonly Dictionary<string, string> s_properties = new Dictionary<string, string> {
			["http.agent"] = "Dalvik/2.1.0 (Linux; U; Android 13; Mono.Android stand-in)",
			["os.name"] = "Linux",
			["os.version"] = System.Environment.OSVersion.Version.ToString (),
			["line.separator"] = "\n",
			["file.separator"] = "/",
		};

		/// <summary>
		/// Only these five keys are known; any other property gives null, even ones Android sets.
		/// </summary>
		public static string GetProperty (string name) => s_properties.TryGetValue (name, out var value) ? value : null;

		public static long CurrentTimeMillis () => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();

		public static long NanoTime () => System.Diagnostics.Stopwatch.GetTimestamp () * (1_000_000_000L / System.Diagnostics.Stopwatch.Frequency);
	}
}
