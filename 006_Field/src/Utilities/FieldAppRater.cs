/*
 * Scores the user's activity for the app rating prompt as a weighted sum of usage counters and
 * holds the prompt back for two weeks after an app update.
 */
using System;

using Common.Models;
using Common.Utilities;

namespace Field.Utilities
{
	class FieldAppRater : AppRater<AppRaterData> {
		private const int ReportOpenedWeight = 2;
		private const int RegistrationSentWeight = 4;
		private const int RegistrationOpenedWeight = 2;
		private const int PhotoTakenWeight = 1;
		private const int BimActionWeight = 1;
		private const int BoxActionWeight = 1;
		private const int ActivityActionWeight = 1;
		private const int MorePageActionWeight = 1;

		public FieldAppRater(AppRaterData data) : base(data) {
			// A score of 200 is reached by, for example, 50 sent registrations at weight 4.
			MinimumScore = 200;
		}

		protected override int MinimumScore { get; }

		public override int ComputeScore() {
			return
				(ReportOpenedWeight * Data.ReportsOpened) +
				(RegistrationSentWeight * Data.RegistrationSentCount) +
				(RegistrationOpenedWeight * Data.RegistrationOpenedCount) +
				(PhotoTakenWeight * Data.PhotoTakenCount) +
				(BimActionWeight * Data.BimActionCount) +
				(BoxActionWeight * Data.BoxActionCount) +
				(ActivityActionWeight * Data.ActivityActionCount) +
				(MorePageActionWeight * Data.MorePageActionCount);
		}

        public override bool ShouldShowRatingPopup() {
            var appUpdated = VersionMigration.AppUpdatedDateTime;
            // An update ten days ago keeps the prompt hidden, while one fifteen days ago defers to
            // the base check.
            var recentlyAppUpdated = appUpdated.HasValue && (DateTime.Now - appUpdated.Value).TotalDays < 14;
            // Super admins skip the post-update delay.
            if (UserData.IsSuperAdmin)
                recentlyAppUpdated = false;
            return !recentlyAppUpdated && base.ShouldShowRatingPopup();
        }
    }
}
