// Stands in for Android.Text.StaticLayout of Mono.Android.
using Android.Runtime;

namespace Android.Text
{
	[Register ("android/text/StaticLayout", DoNotGenerateAcw = true)]
	public class StaticLayout : Layout
	{
		/// <summary>
		/// includepad is ignored in this stub.
		/// </summary>
		public StaticLayout (string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
			: base (source, paint, width, align, spacingmult, spacingadd)
		{
		}

		public StaticLayout (Java.Lang.ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
			: base (source?.ToString (), paint, width, align, spacingmult, spacingadd)
		{
		}
	}
}
