// Stands in for Android.Text.Method.IMovementMethod of Mono.Android.
using Android.Runtime;

namespace Android.Text.Method
{
	[Register ("android/text/method/MovementMethod", "", "Android.Text.Method.IMovementMethodInvoker")]
	public interface IMovementMethod : IJavaObject
	{
	}
}
