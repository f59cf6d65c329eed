// Stands in for Android.Views.IViewParent of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/ViewParent", "", "Android.Views.IViewParentInvoker")]
	public interface IViewParent : IJavaObject
	{
		IViewParent Parent { get; }
		void RequestLayout ();
		void RequestDisallowInterceptTouchEvent (bool disallowIntercept);
	}
}
