// Stands in for Com.Arthenica.Ffmpegkit.FFmpegKit (FFmpegKit for Android): runs an ffmpeg command. Here the command is
// run by this machine's ffmpeg program (found on the PATH); without one the session fails with that in its logs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;

namespace Com.Arthenica.Ffmpegkit
{
	[Register ("com/arthenica/ffmpegkit/FFmpegKit", DoNotGenerateAcw = true)]
	public class FFmpegKit : Java.Lang.Object
	{
		static readonly List<FFmpegSession> s_running = new List<FFmpegSession> ();

		public static FFmpegSession ExecuteWithArguments (string [] arguments)
		{
			var session = new FFmpegSession (arguments);
			var info = new ProcessStartInfo ("ffmpeg") { RedirectStandardError = true, RedirectStandardOutput = true, UseShellExecute = false };
			info.ArgumentList.Add ("-y");
			foreach (var argument in arguments)
				info.ArgumentList.Add (argument);
			Process process;
			try {
				process = Process.Start (info);
			} catch (Win32Exception e) {
				session.Finish (1, "ffmpeg could not be started on this machine: " + e.Message);
				return session;
			}
			session.Process = process;
			lock (s_running)
				s_running.Add (session);
			var stdout = process.StandardOutput.ReadToEndAsync ();
			var logs = process.StandardError.ReadToEnd ();
			process.WaitForExit ();
			lock (s_running)
				s_running.Remove (session);
			session.Finish (session.Cancelled ? ReturnCode.Cancel : process.ExitCode, stdout.Result + logs);
			return session;
		}

		/// <summary>Cancels the sessions that are running.</summary>
		public static void Cancel ()
		{
			lock (s_running)
				foreach (var session in s_running) {
					session.Cancelled = true;
					try {
						session.Process.Kill (true);
					} catch (InvalidOperationException) {
					}
				}
		}
	}
}
