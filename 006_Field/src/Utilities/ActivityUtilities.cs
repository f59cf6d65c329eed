/*
 * Turns activity data into display text. GetDisplayValue maps each of the three statuses to the
 * L.T text for a fixed key. The two detail methods build the text shown under an activity in a
 * list and in an overview. Both add a planned date range only when the start and finish strings
 * are both non-blank.
 */
using Common.Utilities;
using Field.Service;
using System.ComponentModel;

namespace Field.Utilities
{
    public class ActivityUtilities
    {

        public static string GetDisplayValue(ActivityStatusEnum status)
        {
            switch (status)
            {
                case ActivityStatusEnum.Planned:
                    return L.T("Planned (singular)");
                case ActivityStatusEnum.Started:
                    return L.T("Started (singular)");
                case ActivityStatusEnum.Finished:
                    return L.T("Finished (singular)");
                default:
                    // Any status value other than the three handled, such as an integer cast to
                    // the enum, throws instead of returning text.
                    throw new InvalidEnumArgumentException("ActivityStatusEnum case not handled");
            }
        }

        public static string GetDetailForActivityListItem(APP_ActivityItem activityItem)
        {
            var detail = activityItem.ZoneName ?? "";
            // Both dates are needed, so a start without a finish adds nothing and leaves only the
            // zone name. With ZoneName null and dates S and F, the result is a newline followed by
            // "S – F", so the range still starts on its own line.
            if (!string.IsNullOrWhiteSpace(activityItem.PlannedStartDate) && !string.IsNullOrWhiteSpace(activityItem.PlannedFinishDate))
            {
                detail += "\n" + activityItem.PlannedStartDate + " – " + activityItem.PlannedFinishDate;
            }

            return detail;
        }

        public static string GetDetailForActivityOverview(APP_ActivityOverview activityItem)
        {
            // Unlike the list variant, a null item returns null, and the result has no zone line
            // and no leading newline.
            if (activityItem == null)
            {
                return null;
            }

            var detail = string.Empty;
            if (!string.IsNullOrWhiteSpace(activityItem.PlannedStartDate) && !string.IsNullOrWhiteSpace(activityItem.PlannedFinishDate))
            {
                detail += activityItem.PlannedStartDate + " – " + activityItem.PlannedFinishDate;
            }

            return detail;
        }
    }
}
