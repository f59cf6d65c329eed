/*
 * Keeps the announcement read state. LastTimeAnnouncementPageOpen stores, in UTC, when the
 * announcement page was last opened, using the ProjectCache settings. The two ListItem extensions
 * show an item as read with a normal font or unread with a bold one.
 */
using System;
using Common.Controls;
using Common.Utilities;
using Field.Caching;
using Xamarin.Forms;

namespace Field.Utilities
{
    public static class AnnouncementUtilities
    {
        public static DateTime AnnouncementBadgeLastUpdated { get; set; }

        public static DateTime LastTimeAnnouncementPageOpen
        {
            // When no time is stored yet, the current UTC time is stored and saved, so later reads
            // return that first time instead of a new one. That first read, and any read that
            // throws, return the current time.
            get
            {
                try
                {
                    var settingsLastTimeAnnouncementPageOpened = ProjectCache.Instance.Settings.LastTimeAnnouncementPageOpened;
                    if (settingsLastTimeAnnouncementPageOpened != null)
                    {
                        return settingsLastTimeAnnouncementPageOpened.Value;
                    }
                    else
                    {
                        ProjectCache.Instance.Settings.LastTimeAnnouncementPageOpened = DateTime.UtcNow;
                        ProjectCache.Instance.Settings.Save();
                    }
                }
                catch (Exception) // error retrieving from cache, set it to utc now
                {
                    // Falls back to writing and saving the current time through the setter.
                    LastTimeAnnouncementPageOpen = DateTime.UtcNow;
                }
                return DateTime.UtcNow;
            }
            set
            {
                // Local times are converted to UTC before saving, so the getter always hands back
                // the stored UTC value.
                ProjectCache.Instance.Settings.LastTimeAnnouncementPageOpened = value.ToUniversalTime();
                ProjectCache.Instance.Settings.Save();
            }
        }

        public static void MarkAsRead(this ListItem cell)
        {
            cell.FontAttribute = FontAttributes.None;
        }

        public static void MarkAsUnread(this ListItem cell)
        {
            cell.FontAttribute = FontAttributes.Bold;
        }
    }
}
