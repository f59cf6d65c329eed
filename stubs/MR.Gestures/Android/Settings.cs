// Stands in for MR.Gestures' Android Settings, where the Android head sets the licence key. It passes the
// key on to MR.Gestures.Settings, which accepts none.
namespace MR.Gestures.Android
{
    public static class Settings
    {
        public static string LicenseKey
        {
            get => MR.Gestures.Settings.LicenseKey;
            set => MR.Gestures.Settings.LicenseKey = value;
        }
    }
}
