// Stands in for Android.Text.IInputFilter of Mono.Android.
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	[Register ("android/text/InputFilter", "", "Android.Text.IInputFilterInvoker")]
	public interface IInputFilter : IJavaObject
	{
		ICharSequence FilterFormatted (ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}
}
