// Stands in for Syncfusion.Licensing's SyncfusionLicenseProvider. No key is accepted: a registered key is kept,
// and every check reports the product unlicensed (GUIDE §4).
using System.Diagnostics;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public const string UnlicensedMessage = "This application was built using a trial version of Syncfusion Essential Studio. No valid license key is registered.";

        internal static string RegisteredKey { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            RegisteredKey = licenseKey;
            Debug.WriteLine("Syncfusion: licence key registered; it is not valid: " + UnlicensedMessage);
        }

        public static bool ValidateLicense(Platform platform)
        {
            return false;
        }

        public static bool ValidateLicense(Platform platform, out string validationMessage)
        {
            validationMessage = UnlicensedMessage;
            return false;
        }
    }
}
