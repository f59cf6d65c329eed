// Stands in for Android.Webkit.IValueCallback of Mono.Android.
using Android.Runtime;

namespace Android.Webkit
{
	[Register ("android/webkit/ValueCallback", "", "Android.Webkit.IValueCallbackInvoker")]
	public interface IValueCallback : IJavaObject
	{
		void OnReceiveValue (Java.Lang.Object value);
	}
}
