// Stands in for Java.Lang.IRunnable of Mono.Android.
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Runnable", "", "Java.Lang.IRunnableInvoker")]
	public interface IRunnable : IJavaObject
	{
		void Run ();
	}
}
