// Stands in for Android.Content.ActivityNotFoundException of Mono.Android.
using Android.Runtime;

namespace Android.Content
{
	/// <summary>
	/// Lacks the JNI handle constructor of Mono.Android's class.
	/// </summary>
	[Register ("android/content/ActivityNotFoundException", DoNotGenerateAcw = true)]
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException ()
		{
		}

		public ActivityNotFoundException (string message)
			: base (message)
		{
		}
	}
}
