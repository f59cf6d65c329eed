// Stands in for Android.Views.Surface of Mono.Android (a drawing buffer; none is composed on this machine).
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/Surface", DoNotGenerateAcw = true)]
	public class Surface : Java.Lang.Object
	{
		internal Surface ()
		{
		}

		public bool IsValid => Handle != System.IntPtr.Zero;

		public void Release () => Dispose ();
	}
}
