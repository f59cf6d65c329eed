// Stands in for Android.Text.ISpanned of Mono.Android: text with spans.
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	[Register ("android/text/Spanned", "", "Android.Text.ISpannedInvoker")]
	public interface ISpanned : ICharSequence
	{
	}
}
