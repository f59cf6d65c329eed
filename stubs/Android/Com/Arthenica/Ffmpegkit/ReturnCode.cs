// Stands in for Com.Arthenica.Ffmpegkit.ReturnCode (FFmpegKit for Android).
using Android.Runtime;

namespace Com.Arthenica.Ffmpegkit
{
	[Register ("com/arthenica/ffmpegkit/ReturnCode", DoNotGenerateAcw = true)]
	public class ReturnCode : Java.Lang.Object
	{
		public const int Success = 0;
		public const int Cancel = 255;

		public ReturnCode (int value)
		{
			Value = value;
		}

		public int Value { get; }

		public static bool IsSuccess (ReturnCode returnCode) => returnCode != null && returnCode.Value == Success;

		public static bool IsCancel (ReturnCode returnCode) => returnCode != null && returnCode.Value == Cancel;

		public override string ToString () => Value.ToString ();
	}
}
