// Stands in for Android.Text.Style.ClickableSpan of Mono.Android: a span of text that can be clicked.
using Android.Runtime;

namespace Android.Text.Style
{
	[Register ("android/text/style/ClickableSpan", DoNotGenerateAcw = true)]
	public abstract class ClickableSpan : Java.Lang.Object
	{
		public abstract void OnClick (Android.Views.View widget);

		public virtual void UpdateDrawState (TextPaint ds)
		{
		}
	}
}
