// Stands in for Android.OS.IBinder of Mono.Android.
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/IBinder", "", "Android.OS.IBinderInvoker")]
	public interface IBinder : IJavaObject
	{
	}
}
