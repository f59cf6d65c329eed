/*
 * Maps app-specific form entry models to the native Android views that draw them, and is
 * registered with the Xamarin.Forms DependencyService so shared code can look it up. GetView tests
 * the entry against four model types in turn and builds the matching view with the current Forms
 * context.
 */
using Android.Content;
using Android.Views;
using Common.Controls.Form;
using Common.Droid.Controls.FormEntries;
using Field.Controls.Form;
using Field.Controls.FormEntries;
using Field.Droid.Controls.FormEntries;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(Field.Droid.Controls.AppSpecificFormEntryResolver))]
namespace Field.Droid.Controls
{
	public class AppSpecificFormEntryResolver : IAppSpecificFormEntryResolver
	{
        public Android.Views.View? GetView(FormEntry entry)
        {
			if (entry is LatestTaskFormEntry latestTaskFormEntry)
			{
				return new LatestTaskFormEntry_Android(Forms.Context, latestTaskFormEntry);
			}

			if (entry is UserProfileEntry userProfileEntry)
			{
				return new UserProfileEntry_Android(Forms.Context, userProfileEntry);
			}

			if (entry is DailyLogDateFormEntry dateEntry)
			{
				return new DailyLogDateFormEntry_Android(Forms.Context, dateEntry);
			}

			if (entry is DailyLogTypeHeaderEntry dailyLogHeaderEntry)
			{
				return new DailyLogTypeHeaderEntry_Android(Forms.Context, dailyLogHeaderEntry);
			}

			// Any other entry type yields null.
			return null;
		}
    }


}
