using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Common.Utilities
{
    public static class UrlUtilities
    {
        /// <summary>
        /// Turns a stored download path into the URL to fetch; the app sets it (adds its auth, ...).
        /// </summary>
        public static Func<string, string> GetUrlFunction { get; set; }

        public static string GetURL(this string downloadURL)
        {
            return GetUrlFunction != null ? GetUrlFunction(downloadURL) : downloadURL;
        }

        /// <summary>
        /// "http://" becomes "https://"; other URLs and paths are left as they are.
        /// </summary>
        public static string HTTPSify(this string url)
        {
            if (url != null && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                return "https://" + url.Substring("http://".Length);
            return url;
        }

        /// <summary>
        /// True for an absolute http or https URL.
        /// </summary>
        public static bool IsValidUrl(string url)
        {
            return !string.IsNullOrWhiteSpace(url)
                && Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// True for a path on this device (a rooted path or a file URL), false for a web URL.
        /// </summary>
        public static bool IsLocalPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return true;
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return false;
            return System.IO.Path.IsPathRooted(path);
        }

        /// <summary>
        /// Appends the queries to the URL, "?" before the first and "&amp;" between, values
        /// escaped. Queries with no value are left out.
        /// </summary>
        public static string AddQueryStringsToUrl(string url, params (string key, string value)[] queries)
        {
            if (url == null)
                return null;
            var builder = new StringBuilder(url);
            bool hasQuery = url.Contains("?");
            foreach (var (key, value) in queries ?? new (string, string)[0])
            {
                if (string.IsNullOrEmpty(key) || value == null)
                    continue;
                builder.Append(hasQuery ? '&' : '?');
                builder.Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(value));
                hasQuery = true;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Makes one file-name-safe text of the parts (e.g. server and e-mail for a database
        /// name): every character but letters, digits, '-' and '.' becomes '_', parts joined by '_'.
        /// </summary>
        public static string Sanitize(params string[] parts)
        {
            var joined = string.Join("_", (parts ?? new string[0]).Select(p => p ?? ""));
            var builder = new StringBuilder(joined.Length);
            foreach (var c in joined)
                builder.Append(char.IsLetterOrDigit(c) || c == '-' || c == '.' ? c : '_');
            return builder.ToString();
        }

        /// <summary>
        /// Replaces the characters a file or folder name can't hold with '_'.
        /// </summary>
        public static string SanitizePath(this string name)
        {
            if (name == null)
                return null;
            var invalid = System.IO.Path.GetInvalidFileNameChars().Concat(new[] { ':', '*', '?', '"', '<', '>', '|', '/', '\\' }).ToArray();
            var builder = new StringBuilder(name.Length);
            foreach (var c in name)
                builder.Append(invalid.Contains(c) ? '_' : c);
            return builder.ToString();
        }

        /// <summary>
        /// Opens the URL outside the app (browser, store, ...).
        /// </summary>
        public static void OpenUrl(this string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;
            try
            {
                Device.OpenUri(new Uri(url));
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e, "OpenUrl: " + url);
            }
        }

        public static string GetCalbedexFieldAppStoreURL()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "itms-apps://itunes.apple.com/app/id1056373870";
                default:
                    return "https://play.google.com/store/apps/details?id=com.calbedex.field";
            }
        }
    }
}
