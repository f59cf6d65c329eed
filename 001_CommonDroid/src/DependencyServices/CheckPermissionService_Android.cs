/*
 * Maps the shared Permission and Service enums onto Android checks and runtime requests, and opens
 * the matching system settings screens. CheckPermission and RequestPermission answer Bluetooth and
 * LocalNetwork with true without asking the system, and read Notifications through
 * NotificationManagerCompat. Other permissions go through GetAndroidPermissionNames to the app's
 * ExtentedFormsAppCompatActivity, which does the actual grant check or prompt. A Location request
 * is refused early when the GPS provider is off. Both the check and request paths cast
 * Xamarin.Forms.Forms.Context to that activity, so they need that activity to be the current Forms
 * context.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Common.DependencyServices;
using Common.Droid.Controls;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.CheckPermissionService_Android))]
namespace Common.Droid.DependencyServices
{
    public class CheckPermissionService_Android : ICheckPermissionService
    {
        /// <summary>
        /// Returns the manifest names that together stand for one Permission; any value not listed
        /// here, such as Bluetooth or LocalNetwork, gets an empty array.
        /// </summary>
        private string[] GetAndroidPermissionNames(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    return new string[] { Manifest.Permission.Camera, Manifest.Permission.Flashlight };
                case Permission.Location:
                    return new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
                case Permission.PhotoGallery:
                    // Tiramisu is API 33: from there on, gallery access asks only for
                    // ReadMediaImages, and below it the external storage read/write pair is used
                    // instead.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                    {
                        return new string[] { Manifest.Permission.ReadMediaImages };
                    }
                    else
                    {
                        return new string[] { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage }; ;
                    }
                case Permission.Notifications:
                    // Reached by RequestPermission only on API 33 and above, where posting
                    // notifications is a runtime permission.
                    return new string[] { Manifest.Permission.PostNotifications }; ;
                default:
                    return new string[0];
            }
        }

        /// <summary>
        /// Only Location is answered; any other service reports false. Only the GPS provider is
        /// checked, so a device with just network location on still counts as disabled.
        /// </summary>
        public bool CheckIfServiceEnabled(Common.DependencyServices.Service service)
        {
            if (service == Common.DependencyServices.Service.Location)
            {
                var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
                try
                {
                    return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
                }
                catch (Java.Lang.SecurityException)
                {
                    // A security exception from the location manager is turned into "disabled"
                    // rather than passed to the caller.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Although marked async, nothing here is awaited, so the result is computed synchronously
        /// before the task is returned.
        /// </summary>
        public async Task<bool> CheckPermission(Permission permission)
        {
            switch (permission)
            {
                case Permission.Bluetooth:
                    // Android does not offer a method for checking CoreBlePermission without throwing an unnecessary exception
                    return true;
                case Permission.Notifications:
                    // If NotificationManagerCompat.From yields null, the null-coalescing falls
                    // back to false.
                    return AndroidX.Core.App.NotificationManagerCompat.From(Android.App.Application.Context)?.AreNotificationsEnabled() ?? false;
                case Permission.LocalNetwork:
                    // Android does not offer a method for checking local network permission without throwing an unnecessary exception
                    return true;
                default:
                    // The cast throws InvalidCastException if the Forms context is any other type.
                    var activity = (ExtentedFormsAppCompatActivity)Xamarin.Forms.Forms.Context;
                    return activity.IsGranted(GetAndroidPermissionNames(permission));
            }
        }

        public async Task<bool> RequestPermission(Permission permission)
        {
            switch (permission)
            {
                case Permission.Bluetooth:
                    // Android does not offer a method for checking CoreBlePermission without throwing an unnecessary exception
                    return true;
                case Permission.Notifications:
                    // Below API 33 there is nothing to request, so the current enabled state is
                    // reported; on 33 and above the break falls through to a real
                    // PostNotifications request.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
                    {
                        return await CheckPermission(Permission.Notifications);
                    }
                    break;
                case Permission.LocalNetwork:
                    // Android does not offer a method for checking local network permission without throwing an unnecessary exception
                    return true;
            }

            // With the GPS provider off, no prompt is shown and false comes back even if the
            // permission itself could be granted; OpenLocationSettings leads the user to the
            // switch.
            if (permission == Permission.Location && !CheckIfServiceEnabled(Common.DependencyServices.Service.Location))
            {
                return false;
            }

            return await RequestPermissions(GetAndroidPermissionNames(permission));
        }

        /// <summary>
        /// Returns whatever the activity's RequestPermissionsAsync reports for the given manifest
        /// names.
        /// </summary>
        private async Task<bool> RequestPermissions(string[] permissions)
        {
            var activity = (ExtentedFormsAppCompatActivity)Xamarin.Forms.Forms.Context;
            return await activity.RequestPermissionsAsync(permissions);
        }

        public void OpenPermissionSettings()
        {
            // Opens this package's app details page in system settings. NewTask lets the start
            // work from a context that is not an activity; NoHistory and ExcludeFromRecents keep
            // the settings screen out of the back stack and the recents list.
            Intent intent = new Intent();
            intent.SetAction(Settings.ActionApplicationDetailsSettings);
            intent.AddCategory(Intent.CategoryDefault);
            intent.SetData(Android.Net.Uri.Parse("package:" + Xamarin.Forms.Forms.Context.PackageName));
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.NoHistory);
            intent.AddFlags(ActivityFlags.ExcludeFromRecents);
            Xamarin.Forms.Forms.Context.StartActivity(intent);
        }

        public void OpenLocationSettings()
        {
            Xamarin.Forms.Forms.Context.StartActivity(new Intent(Settings.ActionLocationSourceSettings));
        }

        public void OpenNotificationSettings()
        {
            // Uses the raw settings action and extra strings for the app notification screen;
            // because it starts from the application context, the NewTask flag is required.
            var intent = new Intent("android.settings.APP_NOTIFICATION_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra("android.provider.extra.APP_PACKAGE", Android.App.Application.Context.PackageName);
            Android.App.Application.Context.StartActivity(intent);
        }

        public void OpenLocalNetworkSettings()
        {
            throw new NotImplementedException();
        }
    }
}
