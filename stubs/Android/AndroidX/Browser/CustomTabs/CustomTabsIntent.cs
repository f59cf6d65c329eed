// Stands in for AndroidX.Browser.CustomTabs.CustomTabsIntent (Xamarin.AndroidX.Browser): opens a url in a browser
// tab, an ACTION_VIEW intent started from the context.
using Android.Content;
using Android.Runtime;

namespace AndroidX.Browser.CustomTabs
{
	[Register ("androidx/browser/customtabs/CustomTabsIntent", DoNotGenerateAcw = true)]
	public sealed class CustomTabsIntent : Java.Lang.Object
	{
		CustomTabsIntent (bool showTitle)
		{
			Intent = new Intent (Intent.ActionView);
			// The title flag is kept only in ShowTitle, not written into the intent as an extra,
			// unlike AndroidX.
			ShowTitle = showTitle;
		}

		public Intent Intent { get; }

		public bool ShowTitle { get; }

		public void LaunchUrl (Context context, Android.Net.Uri url)
		{
			Intent.SetData (url);
			context.StartActivity (Intent);
		}

		[Register ("androidx/browser/customtabs/CustomTabsIntent$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			bool showTitle;

			public Builder SetShowTitle (bool showTitle)
			{
				this.showTitle = showTitle;
				return this;
			}

			public CustomTabsIntent Build () => new CustomTabsIntent (showTitle);
		}
	}
}
