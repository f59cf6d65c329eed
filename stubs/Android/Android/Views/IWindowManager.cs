// Stands in for Android.Views.IWindowManager of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/WindowManager", "", "Android.Views.IWindowManagerInvoker")]
	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}
}
