// Stands in for Android.Text.TextUtils of Mono.Android.
using Android.Runtime;

namespace Android.Text
{
	[Register ("android/text/TextUtils", DoNotGenerateAcw = true)]
	public class TextUtils : Java.Lang.Object
	{
		public static bool IsEmpty (string str) => string.IsNullOrEmpty (str);

		[Register ("android/text/TextUtils$TruncateAt", DoNotGenerateAcw = true)]
		public sealed class TruncateAt : Java.Lang.Enum
		{
			public static readonly TruncateAt Start = new TruncateAt ("START");
			public static readonly TruncateAt Middle = new TruncateAt ("MIDDLE");
			public static readonly TruncateAt End = new TruncateAt ("END");
			public static readonly TruncateAt Marquee = new TruncateAt ("MARQUEE");

			readonly string name;

			TruncateAt (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}
	}
}
