// Stands in for Android.Views.InflateException of Mono.Android.
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/InflateException", DoNotGenerateAcw = true)]
	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException (string message)
			: base (message)
		{
		}
	}
}
