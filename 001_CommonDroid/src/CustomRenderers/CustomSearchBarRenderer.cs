/*
 * Restyles every Xamarin.Forms SearchBar on Android. It fixes the height to 48 on API 24 only,
 * makes the native search plate transparent, and gives the control a bottom-line background.
 */
using Android.Content;
using AndroidX.Core.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.SearchBar), typeof(Common.Droid.CustomRenderers.CustomSearchBarRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CustomSearchBarRenderer : SearchBarRenderer
	{
		public CustomSearchBarRenderer(Context context) : base(context)
		{
		}	

		protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
		{
			base.OnElementChanged(e);
			
			if (e.NewElement != null && Android.OS.Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.N)
			{
				// Sets a height request on the shared element, and only for Android 7.0 (API 24).
				e.NewElement.HeightRequest = 48;
			}

			// Search bar background color
			int plateId = Resources.GetIdentifier("android:id/search_plate", null, null);
			// GetIdentifier returns 0 when the id is not found, so the restyling is skipped on
			// platforms without a search plate.
			if (plateId > 0)
			{
				Android.Views.View plate = Control.FindViewById(plateId);
				plate.SetBackgroundColor(Android.Graphics.Color.Transparent);
				Control.SetBackground(ContextCompat.GetDrawable(Context, Common.Droid.Resource.Drawable.bottom_line_background));
			}
		}
	}
}
