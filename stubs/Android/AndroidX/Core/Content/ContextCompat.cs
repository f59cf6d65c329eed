// Stands in for AndroidX.Core.Content.ContextCompat (Xamarin.AndroidX.Core).
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace AndroidX.Core.Content
{
	[Register ("androidx/core/content/ContextCompat", DoNotGenerateAcw = true)]
	public class ContextCompat : Java.Lang.Object
	{
		public static Drawable GetDrawable (Context context, int id) => context.Resources.GetDrawable (id, context.Theme);

		public static int GetColor (Context context, int id) => context.Resources.GetColor (id, context.Theme).ToArgb ();

		/// <summary>This machine has no runtime permissions to refuse: every permission is granted.</summary>
		public static Permission CheckSelfPermission (Context context, string permission) => Permission.Granted;
	}
}
