// Stands in for Android.Text.Method.LinkMovementMethod of Mono.Android.
using Android.Runtime;

namespace Android.Text.Method
{
	[Register ("android/text/method/LinkMovementMethod", DoNotGenerateAcw = true)]
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		static LinkMovementMethod s_instance;

		/// <summary>
		/// One shared instance as on Android, but with no touch handling, so link spans are never
		/// clicked.
		/// </summary>
		public static IMovementMethod Instance => s_instance ?? (s_instance = new LinkMovementMethod ());
	}
}
