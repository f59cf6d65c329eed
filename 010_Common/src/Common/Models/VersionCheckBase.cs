using System;
using System.Threading;
using Common.DependencyServices;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// Checks now and then whether the installed app version is still supported and tells the
    /// user when an update is available or required. The app's subclass does the check itself
    /// (PerformCheck) and records LatestResult.
    /// </summary>
    public abstract class VersionCheckBase
    {
        public enum VersionCheckResult
        {
            Unknown,
            Latest,
            SupportedOutOfDate,
            RequireUpdate
        }

        /// <summary>
        /// How often the check runs while started.
        /// </summary>
        public static TimeSpan CheckInterval = TimeSpan.FromHours(1);

        public static VersionCheckBase Instance { get; protected set; }

        /// <summary>
        /// The installed version as the platform reports it, e.g. "field-6.5.1".
        /// </summary>
        public static string AppVersion => DependencyServiceFactory.AppUtils?.GetAppVersion() ?? "";

        /// <summary>
        /// The number part of AppVersion ("6.5.1").
        /// </summary>
        public static string VersionNumber
        {
            get
            {
                var version = AppVersion;
                var dash = version.LastIndexOf('-');
                return dash < 0 ? version : version.Substring(dash + 1);
            }
        }

        /// <summary>
        /// The build prefix of AppVersion ("field"); empty when it has none.
        /// </summary>
        public static string VersionPrefix
        {
            get
            {
                var version = AppVersion;
                var dash = version.LastIndexOf('-');
                return dash < 0 ? "" : version.Substring(0, dash);
            }
        }

        public string VersionURL { get; set; }
        public string AppStoreURL { get; set; }
        public Action LogOut { get; set; }

        /// <summary>
        /// Whether the user is told about an update that is not required.
        /// </summary>
        public bool ShowAvailableUpdates { get; set; } = true;

        public VersionCheckResult LatestResult { get; protected set; } = VersionCheckResult.Unknown;

        public string NewestVersionNumber { get; protected set; }

        Timer timer;
        bool updateAlertShown;

        protected abstract void PerformCheck();

        /// <summary>
        /// Checks now and then every CheckInterval until Stop.
        /// </summary>
        public void Start()
        {
            Stop();
            timer = new Timer(_ => PerformCheck(), null, TimeSpan.Zero, CheckInterval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        /// <summary>
        /// True when v1 is an older version than v2, comparing the dot-separated numbers in turn
        /// ("6.10" is newer than "6.9"; a missing part counts as 0).
        /// </summary>
        public static bool IsVersionV1LessThanV2(string v1, string v2)
        {
            var a = (v1 ?? "").Split('.');
            var b = (v2 ?? "").Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length && int.TryParse(a[i], out var p) ? p : 0;
                int y = i < b.Length && int.TryParse(b[i], out var q) ? q : 0;
                if (x != y)
                    return x < y;
            }
            return false;
        }

        /// <summary>
        /// Tells the user that a newer version is available; shown once per run.
        /// </summary>
        public void ShowUpdateAvailable()
        {
            if (updateAlertShown)
                return;
            updateAlertShown = true;
            var message = string.IsNullOrEmpty(NewestVersionNumber)
                ? L.T("A new version of the app is available.")
                : string.Format(L.T("Version {0} of the app is available."), NewestVersionNumber);
            Device.BeginInvokeOnMainThread(() => DependencyServiceFactory.AppUtils.DisplayAlert(L.T("Update available"), message,
                new AlertButton(L.T("Later"), AlertButton.Type.Cancel),
                new AlertButton(L.T("Update"), AlertButton.Type.Preferred, OpenAppStore)));
        }

        /// <summary>
        /// Tells the user that this version can no longer be used and offers the update (and to
        /// log out, when the app gave a way to).
        /// </summary>
        public void ShowUpdateRequired(string message = null)
        {
            var text = message ?? L.T("This version of the app is no longer supported. Please update to the newest version.");
            var buttons = LogOut == null
                ? new[] { new AlertButton(L.T("Update"), AlertButton.Type.Preferred, OpenAppStore) }
                : new[] { new AlertButton(L.T("Log out"), AlertButton.Type.Destructive, LogOut), new AlertButton(L.T("Update"), AlertButton.Type.Preferred, OpenAppStore) };
            Device.BeginInvokeOnMainThread(() => DependencyServiceFactory.AppUtils.DisplayAlert(L.T("Update required"), text, buttons));
        }

        void OpenAppStore()
        {
            if (!string.IsNullOrEmpty(AppStoreURL))
                Device.OpenUri(new Uri(AppStoreURL));
        }
    }
}
