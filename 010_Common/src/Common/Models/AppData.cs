using Common.DependencyServices;

namespace Common.Models
{
    /// <summary>
    /// What the app keeps about itself (not the user): the version that last ran, so an update
    /// can be told on the next start.
    /// </summary>
    public static class AppData
    {
        private const string Prefix = "AppData.";

        public static string VersionNumber { get; set; }
        public static string VersionCode { get; set; }

        public static void LoadSettings()
        {
            var s = DependencyServiceFactory.AppSettings;
            VersionNumber = s.GetString(Prefix + nameof(VersionNumber), "");
            VersionCode = s.GetString(Prefix + nameof(VersionCode), "");
        }

        public static void SaveSettings()
        {
            var s = DependencyServiceFactory.AppSettings;
            s.SetString(Prefix + nameof(VersionNumber), VersionNumber ?? "");
            s.SetString(Prefix + nameof(VersionCode), VersionCode ?? "");
        }
    }
}
