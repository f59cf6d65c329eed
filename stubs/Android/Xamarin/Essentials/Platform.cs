// Stands in for Xamarin.Essentials' Android Platform class (the Android-only part of the Xamarin.Essentials
// stand-in, GUIDE §4): Forms.Init hands the activity to Essentials, so the current activity is the one
// Forms.Init was given.
using Android.App;
using Android.Content;

namespace Xamarin.Essentials
{
	public static class Platform
	{
#pragma warning disable CS0618 // Forms.Context is the activity Forms.Init was given
		public static Activity CurrentActivity => Xamarin.Forms.Forms.Context as Activity;
#pragma warning restore CS0618

		public static Context AppContext => Application.Context;
	}
}
