/*
 * Builds and parses the identifiers used for daily log instances, and guards opening the compose
 * and duplicate flows. A type instance ID is a UTC timestamp and the first GUID segment joined by
 * '-'. An instance ID joins the daily log type ID, view property master ID and type instance ID
 * with '|'. The Parse methods invert these and throw on bad input, which the IsValid methods turn
 * into false.
 */
using Common;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Field.Caching;
using Field.Service;
using Field.Views;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Utilities
{
    public static class DailyLogUtilities
    {
        private const string TimestampFormat = "yyyyMMddHHmmss";

        public static string GenerateTypeInstanceID()
        {
            // The first GUID segment is eight hex digits with no dash, so ParseTypeInstanceID can
            // split on '-' and get exactly the timestamp and the segment.
            string guidString = Guid.NewGuid().ToString().Split('-').First();
            return $"{DateTime.UtcNow.ToString(TimestampFormat)}-{guidString}";
        }

        /// <summary>
        /// Check is instanceID has valid format
        /// </summary>
        public static bool IsValidInstanceID(string instanceID)
        {
            // Any exception from parsing counts as invalid, including a null argument or too few
            // parts.
            try
            {
                ParseInstanceID(instanceID);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check is typeInstanceID has valid format
        /// </summary>
        public static bool IsValidTypeInstanceID(string typeInstanceID)
        {
            try
            {
                ParseTypeInstanceID(typeInstanceID);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <exception cref="Exception">If format is not valid</exception>
        public static (int dailyLogTypeID, int viewPropertyMasterID, string typeInstanceID) ParseInstanceID(string instanceID)
        {
            // Needs at least three '|' parts; anything after the third is ignored, and a
            // non-numeric first or second part throws FormatException.
            var split = instanceID.Split('|');
            return (int.Parse(split[0]),
                    int.Parse(split[1]),
                    split[2]);
        }

        public static string GetInstanceID(int dailyLogTypeID, int viewPropertyMasterID, string typeInstanceID)
        {
            return $"{dailyLogTypeID}|{viewPropertyMasterID}|{typeInstanceID}";
        }

        /// <summary>
        /// Returns typeinstance(guid) and when the GUID was created from the typeInstanceID
        /// </summary>
        /// <exception cref="Exception">If format is not valid</exception>
        public static (string typeInstance, DateTime createdDate) ParseTypeInstanceID(string typeInstanceID)
        {
            var split = typeInstanceID.Split('-');
            // The timestamp must match TimestampFormat exactly (fourteen digits); the returned
            // DateTime has Unspecified kind, although it was written from UTC.
            return (split[1], DateTime.ParseExact(split[0], TimestampFormat, null));
        }

        /// <summary>
        /// Returns true if create duplicate page was opened
        /// </summary>
        public static async Task<bool> ShowDailyLogDuplicateActionSheet(int creatorRoleID)
        {
            // Null when there is no current project or no role list, which the check below treats
            // as not allowed.
            var canCreateRolebasedDailyLog = UserCache.Instance.ProjectItemCache.CurrentProject?.DailyLogCreatorRoleIDs?.Contains(creatorRoleID);

            // Either the project forbids daily logs or the role is not a creator role; only an OK
            // alert is shown and false is returned.
            if(UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateDailyLogs == false || canCreateRolebasedDailyLog != true)
            {
                DependencyServiceFactory.AppUtils.DisplayAlert(L.T("No actions"), null, new AlertButton(L.T("OK"), AlertButton.Type.Default, () => { }));
                return false;
            }

            var duplicateChecklistItem = new ActionSheetItem(L.T("Duplicate"), (Xamarin.Forms.ImageSource)"Duplicate.png");
            var selectedItem = await ActionSheet.Show(new[] { duplicateChecklistItem }.ToList());

            // Compares by reference against the single item shown, so any other result gives
            // false.
            return selectedItem == duplicateChecklistItem;
        }

        public static ComposeDailyLogPage GetDailyLogComposePage(int existingDailyLogID = 0, bool isDuplicateDailyLog = false)
        {
            // When offline, shows an alert on the current page and returns null, so callers must
            // not push the result.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                CalbedexUtil.GetCurrentPage().DisplayAlert(L.T("Make sure you have an internet connection and try again."), null, L.T("OK"));
                return null;
            }

            return new ComposeDailyLogPage(existingDailyLogID, isDuplicateDailyLog);
        }

        public static bool HasAnyValue(this PropertyValue value)
        {
            // False for a null value; otherwise true if any of the four kinds of value is set.
            return !string.IsNullOrEmpty(value?.StoredValue) ||
             value?.DateValue != null ||
             value?.DateTimeValue != null ||
             value?.ListSelectionValues?.Any() == true;
        }
    }
}
