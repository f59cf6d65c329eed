// Stands in for Xamarin.Essentials' Android Platform class (the Android-only part of the Xamarin.Essentials
// stand-in): Init records the activity the app started with; until then (or when none was given) the
// current activity is the one Forms.Init was given.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
	public static class Platform
	{
		private static Activity s_activity;

		/// <summary>Called from the main activity's OnCreate, before any Essentials API that needs the activity.</summary>
		public static void Init(Activity activity, Bundle bundle)
		{
			s_activity = activity;
		}

#pragma warning disable CS0618 // Forms.Context is the activity Forms.Init was given
		public static Activity CurrentActivity => s_activity ?? Xamarin.Forms.Forms.Context as Activity;
#pragma warning restore CS0618

		public static Context AppContext => Application.Context;
	}
}
