// Stands in for Android.Text.Method.ITransformationMethod of Mono.Android.
using Android.Runtime;

namespace Android.Text.Method
{
	[Register ("android/text/method/TransformationMethod", "", "Android.Text.Method.ITransformationMethodInvoker")]
	public interface ITransformationMethod : IJavaObject
	{
	}
}
