using System;
using System.Globalization;

namespace Common.Utilities
{
    /// <summary>
    /// Dates as the pages show them, in the culture of the app's language. The formats are
    /// texts of the language file ("dateformat", ...), with English ones as defaults.
    /// </summary>
    public static class DateUtilities
    {
        public static readonly DateTime MinimumDateTimeDefault = new DateTime(1900, 1, 1);
        public static readonly DateTime MaximumDateTimeDefault = new DateTime(2100, 12, 31);

        public static string DateFormat => L.T("dateformatnotime", "MMM d yyyy");
        public static string DateTimeFormat => L.T("dateformat", "MMM d yyyy, h:mm tt");
        public static string TimeFormat => L.T("timeformat", "h:mm tt");

        public static string ToStringUserCulture(this DateTime date, string format)
        {
            return date.ToString(format, Language.Culture);
        }

        /// <summary>
        /// E.g. "Mar 5 2024", or "Mar 5 2024, 2:30 PM" with the time.
        /// </summary>
        public static string FormatDate(this DateTime date, bool withTime = false)
        {
            return date.ToStringUserCulture(withTime ? DateTimeFormat : DateFormat);
        }

        /// <summary>
        /// As <see cref="FormatDate(DateTime, bool)"/>; empty for no date.
        /// </summary>
        public static string FormatDate(this DateTime? date, bool includeTime = false)
        {
            return date.HasValue ? FormatDate(date.Value, includeTime) : string.Empty;
        }

        /// <summary>
        /// How long ago a (local) time was: "Just now", "5 minutes ago", "3 hours ago",
        /// "2 days ago", and the date itself from a week back (or for a time ahead).
        /// </summary>
        public static string FormatDateDifference(DateTime date)
        {
            var difference = DateTime.Now - date;
            if (difference < TimeSpan.Zero || difference.TotalDays >= 7)
                return FormatDate(date);
            if (difference.TotalMinutes < 1)
                return L.T("Just now");
            if (difference.TotalHours < 1)
                return Language.TranslateNumber((int)difference.TotalMinutes, "1 minute ago", "{0} minutes ago");
            if (difference.TotalDays < 1)
                return Language.TranslateNumber((int)difference.TotalHours, "1 hour ago", "{0} hours ago");
            return Language.TranslateNumber((int)difference.TotalDays, "1 day ago", "{0} days ago");
        }

        /// <summary>
        /// "Today, 2:30 PM", "Yesterday, 2:30 PM", else the date with its time. A UTC time
        /// (<paramref name="isLocalTime"/> false) is shown in local time.
        /// </summary>
        public static string FormatDateDifferenceDetailed(this DateTime date, bool isLocalTime = false)
        {
            var local = isLocalTime ? date : DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime();
            var time = local.ToStringUserCulture(TimeFormat);
            if (local.Date == DateTime.Today)
                return L.T("Today") + ", " + time;
            if (local.Date == DateTime.Today.AddDays(-1))
                return L.T("Yesterday") + ", " + time;
            return FormatDate(local, true);
        }

        /// <summary>
        /// A duration as "mm:ss", or "h:mm:ss" from an hour on.
        /// </summary>
        public static string FormatTimeFromSeconds(int seconds)
        {
            var time = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return time.TotalHours >= 1
                ? ((int)time.TotalHours).ToString(CultureInfo.InvariantCulture) + time.ToString(@"\:mm\:ss")
                : time.ToString(@"mm\:ss");
        }

        /// <summary>
        /// A UTC time in the form the app stores and sends (<see cref="CalbedexUtil.CalbedexDateTimeFormat"/>).
        /// </summary>
        public static string ToCalbedexDateTimeString(this DateTime date)
        {
            var utc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
            return utc.ToString(CalbedexUtil.CalbedexDateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static string ToCalbedexDateTimeString(this DateTime? date)
        {
            return date?.ToCalbedexDateTimeString();
        }

        /// <summary>
        /// Reads a time written by <see cref="ToCalbedexDateTimeString(DateTime)"/> (UTC), in
        /// local time when <paramref name="toLocalTime"/>; null when the text isn't one.
        /// </summary>
        public static DateTime? ParseCalbedexDateTimeString(this string text, bool toLocalTime)
        {
            if (string.IsNullOrWhiteSpace(text)
                || !DateTime.TryParseExact(text.Trim(), CalbedexUtil.CalbedexDateTimeFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var utc))
                return null;
            return toLocalTime ? utc.ToLocalTime() : utc;
        }

        /// <summary>
        /// An EXIF time ("yyyy:MM:dd HH:mm:ss", local to the camera) as a UTC time; the current UTC
        /// time when the text isn't one (a photo without a capture time counts as taken now).
        /// </summary>
        public static DateTime ConvertExifDateTimeToDateTimeUTC(this string exifDateTime)
        {
            return ParseExifDateTimeUTC(exifDateTime) ?? DateTime.UtcNow;
        }

        static DateTime? ParseExifDateTimeUTC(string exifDateTime)
        {
            if (string.IsNullOrWhiteSpace(exifDateTime)
                || !DateTime.TryParseExact(exifDateTime.Trim(), "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var local))
                return null;
            return local.ToUniversalTime();
        }

        public static string ConvertExifDateTimeToCalbedexDateTimeStringUTC(this string exifDateTime)
        {
            return ParseExifDateTimeUTC(exifDateTime)?.ToCalbedexDateTimeString();
        }
    }
}
