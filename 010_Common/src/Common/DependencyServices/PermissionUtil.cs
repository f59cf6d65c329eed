/*
 * A static front for the platform's ICheckPermissionService, which is looked up on every use
 * rather than cached. Most methods forward directly to it. HasLocationAccess adds an optional
 * check that the location service is on. ShowPermissionDeniedAlert builds an alert from texts
 * passed through L.T; its settings button opens the notification settings for notifications and
 * the app's permission settings for every other permission.
 */
using System.Threading.Tasks;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.DependencyServices
{
    /// <summary>
    /// Permission checks and requests through the platform's ICheckPermissionService.
    /// </summary>
    public static class PermissionUtil
    {
        /// <summary>
        /// Fetched on each access. With no implementation registered, DependencyService.Get returns
        /// null and every call made through it throws.
        /// </summary>
        static ICheckPermissionService Service => DependencyService.Get<ICheckPermissionService>();

        public static Task<bool> CheckPermission(Permission permission)
        {
            return Service.CheckPermission(permission);
        }

        public static Task<bool> RequestPermission(Permission permission)
        {
            return Service.RequestPermission(permission);
        }

        public static Task<bool> RequestCameraPermission()
        {
            return RequestPermission(Permission.Camera);
        }

        /// <summary>
        /// True when the app may use the location; with includeServiceCheck the device's location
        /// service must be switched on as well.
        /// </summary>
        public static async Task<bool> HasLocationAccess(bool includeServiceCheck = false)
        {
            // The service check runs only once the permission is granted, and only when
            // includeServiceCheck asks for it.
            var granted = await CheckPermission(Permission.Location);
            if (!granted)
                return false;
            return !includeServiceCheck || Service.CheckIfServiceEnabled(DependencyServices.Service.Location);
        }

        public static void OpenPermissionSettings()
        {
            Service.OpenPermissionSettings();
        }

        public static void OpenLocationSettings()
        {
            Service.OpenLocationSettings();
        }

        /// <summary>
        /// Tells the user the permission is missing and offers to open the settings where it is
        /// given.
        /// </summary>
        public static void ShowPermissionDeniedAlert(Permission permission, string message = null)
        {
            var text = message ?? GetDeniedMessage(permission);
            // The alert is queued on the main thread, so this method can be called from any thread
            // and returns before the alert appears.
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyServiceFactory.AppUtils.DisplayAlert(L.T("Permission denied"), text,
                    new AlertButton(L.T("Cancel"), AlertButton.Type.Cancel),
                    new AlertButton(L.T("Settings"), AlertButton.Type.Preferred, permission == Permission.Notifications ? Service.OpenNotificationSettings : OpenPermissionSettings));
            });
        }

        static string GetDeniedMessage(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    return L.T("Allow the app to use the camera. Change permission in Settings and try again.");
                case Permission.Location:
                    return L.T("Allow the app to use your location. Change permission in Settings and try again.");
                case Permission.Notifications:
                    return L.T("Allow the app to send notifications. Change permission in Settings and try again.");
                case Permission.LocalNetwork:
                case Permission.LocalNetworkPermissions:
                    return L.T("Allow the app to use the local network. Change permission in Settings and try again.");
                default:
                    // Every permission not listed above, including Storage, PhotoGallery, Photos
                    // and Bluetooth, gets the photos and files text.
                    return L.T("Allow the app to access your photos and files. Change permission in Settings and try again.");
            }
        }
    }
}
