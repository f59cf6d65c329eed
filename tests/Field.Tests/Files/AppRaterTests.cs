/*
 * Checks when FieldAppRater asks for a rating, from its counted launches, sent registrations,
 * opened reports and photos, the time since the last update, and the super-admin flag.
 */
using System;
using System.Linq;
using Common.Models;
using Field.Tests.CommonLibrary;
using Field.Utilities;
using Xunit;

namespace Field.Tests.Files
{
	public class AppRaterTests
	{
		[Theory]
		[InlineData(49, 2, 0, null, false, true)]
		[InlineData(49, 1, 1, null, false, false)]
		[InlineData(49, 2, 0, 3, false, false)]
		[InlineData(49, 2, 0, 3, true, true)]
		[InlineData(49, 2, 0, 20, false, true)]
		public void RatingIsAskedForOnceTheWeightedUseIsHighEnoughAndNotRightAfterAnUpdate(int sent, int reportsOpened, int photos, int? updatedDaysAgo, bool superAdmin, bool asks)
		{
			var settings = TestAppSettings.Install();
			// The counts persist in the shared test settings, so removing every AppRater. key
			// starts each row from zero.
			foreach (var key in settings.Values.Keys.Where(k => k.StartsWith("AppRater.")).ToList())
				settings.Values.Remove(key);
			// The rows show that an update 3 days ago holds the prompt back unless the user is a
			// super admin, while an update 20 days ago, or none at all, does not.
			VersionMigration.AppUpdatedDateTime = updatedDaysAgo is int days ? DateTime.Now.AddDays(-days) : (DateTime?)null;
			UserData.IsSuperAdmin = superAdmin;
			var rater = new FieldAppRater(new AppRaterData());
			for (var i = 0; i < 3; i++)
				rater.AppLaunched();
			for (var i = 0; i < sent; i++)
				rater.RegistrationSent();
			for (var i = 0; i < reportsOpened; i++)
				rater.ReportOpened();
			for (var i = 0; i < photos; i++)
				rater.PhotoTaken();

			// Counted over starts: the next start reads the same counts.
			Assert.Equal(asks, new FieldAppRater(new AppRaterData()).ShouldShowRatingPopup());
			// UserData is static, so the flag is put back for the tests that follow.
			UserData.IsSuperAdmin = false;
		}
	}
}
