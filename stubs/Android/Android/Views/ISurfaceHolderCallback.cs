// Stands in for Android.Views.ISurfaceHolderCallback of Mono.Android.
using Android.Graphics;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/SurfaceHolder$Callback", "", "Android.Views.ISurfaceHolderCallbackInvoker")]
	public interface ISurfaceHolderCallback : IJavaObject
	{
		void SurfaceChanged (ISurfaceHolder holder, Format format, int width, int height);
		void SurfaceCreated (ISurfaceHolder holder);
		void SurfaceDestroyed (ISurfaceHolder holder);
	}
}
