// Stands in for Android.Text.Method.IKeyListener of Mono.Android.
using Android.Runtime;

namespace Android.Text.Method
{
	[Register ("android/text/method/KeyListener", "", "Android.Text.Method.IKeyListenerInvoker")]
	public interface IKeyListener : IJavaObject
	{
		InputTypes InputType { get; }
	}
}
