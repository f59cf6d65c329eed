// Stands in for Android.Views.ISurfaceHolder of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/SurfaceHolder", "", "Android.Views.ISurfaceHolderInvoker")]
	public interface ISurfaceHolder : IJavaObject
	{
		Surface Surface { get; }
		void AddCallback (ISurfaceHolderCallback callback);
		void RemoveCallback (ISurfaceHolderCallback callback);
		void SetFixedSize (int width, int height);
	}
}
