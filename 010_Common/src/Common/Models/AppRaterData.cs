/*
 * Holds the counters and flags that decide whether the rating prompt shows, each stored as its own
 * app setting keyed by the prefix and the property name. A new instance loads them at once.
 * Callers then change the properties and call Save, which writes every value back. When the
 * settings service cannot be obtained, Load and Save both do nothing, so the values stay at zero,
 * false and null. RemindAfter is stored as round-trip text, or as an empty string when unset.
 */
using System;
using System.Globalization;
using Common.DependencyServices;

namespace Common.Models
{
    /// <summary>
    /// The usage counts the rating prompt is decided on, kept in the app settings so they add up
    /// over the app's starts.
    /// </summary>
    public class AppRaterData
    {
        /// <summary>
        /// Keys are the prefix plus the property name, as in "AppRater.LaunchCount". Renaming a
        /// property therefore changes its key, and the value stored under the old name is no longer
        /// read.
        /// </summary>
        private const string Prefix = "AppRater.";

        public int LaunchCount { get; set; }
        public int ReportsOpened { get; set; }
        public int RegistrationSentCount { get; set; }
        public int RegistrationOpenedCount { get; set; }
        public int PhotoTakenCount { get; set; }
        public int BimActionCount { get; set; }
        public int BoxActionCount { get; set; }
        public int ActivityActionCount { get; set; }
        public int MorePageActionCount { get; set; }

        /// <summary>
        /// The user rated the app or said no; the prompt doesn't come again.
        /// </summary>
        public bool HasResponded { get; set; }

        /// <summary>
        /// Set by a super admin to see the prompt now.
        /// </summary>
        public bool ReviewReady { get; set; }

        /// <summary>
        /// "Later": the prompt waits until then.
        /// </summary>
        public DateTime? RemindAfter { get; set; }

        public AppRaterData()
        {
            Load();
        }

        /// <summary>
        /// Any exception from the factory becomes null, which Load and Save take as having no
        /// settings, and both return without doing anything.
        /// </summary>
        private static IAppSettings Settings
        {
            get
            {
                try
                {
                    return DependencyServiceFactory.AppSettings;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public void Load()
        {
            var settings = Settings;
            if (settings == null)
                return;
            LaunchCount = settings.GetInteger(Prefix + nameof(LaunchCount));
            ReportsOpened = settings.GetInteger(Prefix + nameof(ReportsOpened));
            RegistrationSentCount = settings.GetInteger(Prefix + nameof(RegistrationSentCount));
            RegistrationOpenedCount = settings.GetInteger(Prefix + nameof(RegistrationOpenedCount));
            PhotoTakenCount = settings.GetInteger(Prefix + nameof(PhotoTakenCount));
            BimActionCount = settings.GetInteger(Prefix + nameof(BimActionCount));
            BoxActionCount = settings.GetInteger(Prefix + nameof(BoxActionCount));
            ActivityActionCount = settings.GetInteger(Prefix + nameof(ActivityActionCount));
            MorePageActionCount = settings.GetInteger(Prefix + nameof(MorePageActionCount));
            HasResponded = settings.GetBool(Prefix + nameof(HasResponded));
            ReviewReady = settings.GetBool(Prefix + nameof(ReviewReady));
            var remind = settings.GetString(Prefix + nameof(RemindAfter), "");
            // RoundtripKind keeps the DateTimeKind that the "o" text carries, so a UTC time read
            // back is still UTC. An empty or unreadable value gives null.
            RemindAfter = DateTime.TryParse(remind, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : (DateTime?)null;
        }

        /// <summary>
        /// Every field is written on each call, so when two instances exist, the later Save
        /// overwrites the other's counts.
        /// </summary>
        public void Save()
        {
            var settings = Settings;
            if (settings == null)
                return;
            settings.SetInteger(Prefix + nameof(LaunchCount), LaunchCount);
            settings.SetInteger(Prefix + nameof(ReportsOpened), ReportsOpened);
            settings.SetInteger(Prefix + nameof(RegistrationSentCount), RegistrationSentCount);
            settings.SetInteger(Prefix + nameof(RegistrationOpenedCount), RegistrationOpenedCount);
            settings.SetInteger(Prefix + nameof(PhotoTakenCount), PhotoTakenCount);
            settings.SetInteger(Prefix + nameof(BimActionCount), BimActionCount);
            settings.SetInteger(Prefix + nameof(BoxActionCount), BoxActionCount);
            settings.SetInteger(Prefix + nameof(ActivityActionCount), ActivityActionCount);
            settings.SetInteger(Prefix + nameof(MorePageActionCount), MorePageActionCount);
            settings.SetBool(Prefix + nameof(HasResponded), HasResponded);
            settings.SetBool(Prefix + nameof(ReviewReady), ReviewReady);
            // Null is stored as an empty string, which Load reads back as null.
            settings.SetString(Prefix + nameof(RemindAfter), RemindAfter?.ToString("o", CultureInfo.InvariantCulture) ?? "");
        }
    }
}
