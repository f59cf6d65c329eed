// Stands in for Android.Text.TextPaint of Mono.Android.
using Android.Graphics;
using Android.Runtime;

namespace Android.Text
{
	[Register ("android/text/TextPaint", DoNotGenerateAcw = true)]
	public class TextPaint : Paint
	{
		public TextPaint ()
		{
		}

		public TextPaint (PaintFlags flags)
			: base (flags)
		{
		}

		public TextPaint (Paint p)
			: base (p)
		{
		}
	}
}
