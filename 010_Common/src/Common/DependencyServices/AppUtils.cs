using System;
using System.Threading.Tasks;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.DependencyServices
{
    /// <summary>
    /// Short forms of the platform's IAppUtils for the calls made all over the app.
    /// </summary>
    public static class AppUtils
    {
        static bool osVersionChecked;

        public static bool IsInternetAvailable => DependencyServiceFactory.AppUtils.IsInternetAvailable();

        /// <summary>
        /// An alert with one OK button; completeHandler runs when it is pressed.
        /// </summary>
        public static void DisplayAlert(string title, string message = null, Action completeHandler = null)
        {
            DependencyServiceFactory.AppUtils.DisplayAlert(title, message, new AlertButton(L.T("OK"), AlertButton.Type.OK, completeHandler));
        }

        public static void DisableDeviceAutolock(bool disable)
        {
            DependencyServiceFactory.AppUtils.DisableDeviceAutolock(disable);
        }

        public static void PerformHapticFeedback(HapticFeedbackLevel level = HapticFeedbackLevel.Light)
        {
            DependencyServiceFactory.AppUtils.PerformHapticFeedback(level);
        }

        /// <summary>
        /// Opens the share sheet on the main thread; the task ends once the sheet was asked for.
        /// </summary>
        public static Task OpenShareSheet(string fileName, string localFilePath, bool openFile_Android = false)
        {
            return Device.InvokeOnMainThreadAsync(() => DependencyServiceFactory.AppUtils.OpenShareSheet(fileName, localFilePath, openFile_Android));
        }

        /// <summary>
        /// Tells the user once per run when the device's OS is older than the app supports.
        /// </summary>
        public static void CheckOSVersionCompability()
        {
            if (osVersionChecked)
                return;
            osVersionChecked = true;
            if (DependencyServiceFactory.AppUtils.IsOSOutdated())
            {
                DisplayAlert(L.T("Your operating system is outdated"), L.T("Please update your device to keep using all features of the app."));
            }
        }
    }
}
