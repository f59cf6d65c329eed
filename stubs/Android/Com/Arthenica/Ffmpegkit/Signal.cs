// Stands in for Com.Arthenica.Ffmpegkit.Signal (FFmpegKit for Android).
using Android.Runtime;

namespace Com.Arthenica.Ffmpegkit
{
	[Register ("com/arthenica/ffmpegkit/Signal", DoNotGenerateAcw = true)]
	public sealed class Signal : Java.Lang.Enum
	{
		public static readonly Signal Sigint = new Signal ("SIGINT");
		public static readonly Signal Sigquit = new Signal ("SIGQUIT");
		public static readonly Signal Sigpipe = new Signal ("SIGPIPE");
		public static readonly Signal Sigterm = new Signal ("SIGTERM");
		public static readonly Signal Sigxcpu = new Signal ("SIGXCPU");

		readonly string name;

		Signal (string name)
			: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
		{
			this.name = name;
		}

		public override string ToString () => name;
	}
}
