/*
 * Extends the Forms activity so shared code can start activities and request runtime permissions,
 * then await the outcome. It also records when the system asks the app to trim memory and forwards
 * back and volume key events to other components. Activity results go to a single stored callback,
 * and permission results release a shared wait handle that RequestPermissionsAsync awaits. Every
 * incoming intent, whether on create or as a new intent, is passed to the push notification
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Rg.Plugins.Popup;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls
{
    public class ExtentedFormsAppCompatActivity : FormsAppCompatActivity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Only one pending callback is held, so starting another activity before a result arrives
        /// replaces it; both StartActivity overloads use request code 0.
        /// </summary>
        private Action<int, Result, Intent> _resultCallback;

        public event EventHandler PermissionResultReceived;

        /// <summary>
        /// Auto-reset, so each permission result releases one waiter and the handle then resets for
        /// the next request.
        /// </summary>
        AutoResetEvent stopWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Static so the timestamps outlive activity instances; DateTime.MinValue means no such
        /// event has been seen yet.
        /// </summary>
        private static DateTime lastTrimMemoryEvent = DateTime.MinValue;
        private static DateTime lastCriticalMemoryEvent = DateTime.MinValue;

        public static DateTime LastTrimMemoryEvent
        {
            get
            {
                return lastTrimMemoryEvent;
            }
        }
        public static DateTime LastCriticalMemoryEvent
        {
            get
            {
                return lastCriticalMemoryEvent;
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HandleIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent);
        }

        public void StartActivity(Type activityType, Action<int, Result, Intent> resultCallback)
        {
            this._resultCallback = resultCallback;
            StartActivityForResult(new Intent(this, activityType), 0);
        }

        public void StartActivity(Intent intent, Action<int, Result, Intent> resultCallback)
        {
            this._resultCallback = resultCallback;
            StartActivityForResult(intent, 0);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (_resultCallback != null)
            {
                // Cleared before the call so the callback can start another activity and register
                // a new callback without it being wiped.
                var callback = _resultCallback;
                _resultCallback = null;
                callback(requestCode, resultCode, data);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
                [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Any permission result releases the waiter, whatever its request code; the awaiting
            // method rechecks the grants itself.
            stopWaitHandle.Set();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            lastTrimMemoryEvent = DateTime.Now;
            // Running-critical and running-low levels are also stored separately, so callers can
            // tell severe pressure from ordinary trimming.
            if (level == TrimMemory.RunningCritical || level == TrimMemory.RunningLow)
            {
                lastCriticalMemoryEvent = DateTime.Now;
            }
            base.OnTrimMemory(level);
        }

        public async Task<bool> RequestPermissionsAsync(string[] permissions)
        {
            // Runtime permissions exist from API 23.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (!IsGranted(permissions))
                {
                    // Request code 123 isn't checked when the result comes back.
                    RequestPermissions(permissions, 123);
                    // No timeout is set, so the await completes only when a permission result
                    // arrives.
                    await WaitHandleAsTask(stopWaitHandle);
                    // True only if every permission in the array is now granted.
                    return IsGranted(permissions);
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true; //Pre-Marshmallow, already granted at install.
            }
        }

        public bool IsGranted(string[] permissions)
        {
            // An empty array yields true.
            return permissions.All(IsGranted);
        }

        public bool IsGranted(string permission)
        {
            return Build.VERSION.SdkInt < BuildVersionCodes.M || CheckSelfPermission(permission) ==
                Android.Content.PM.Permission.Granted;
        }

        private static Task WaitHandleAsTask(WaitHandle handle)
        {
            return WaitHandleAsTask(handle, System.Threading.Timeout.InfiniteTimeSpan);
        }

        private static Task WaitHandleAsTask(WaitHandle handle, TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<object>();
            // executeOnlyOnce is true, so the callback runs once: a timeout cancels the task and a
            // signal completes it.
            var registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) =>
            {
                var localTcs = (TaskCompletionSource<object>)state;
                if (timedOut)
                {
                    localTcs.SetCanceled();
                }
                else
                {
                    localTcs.SetResult(null);
                }
            }, tcs, timeout, true);
            // Once the task finishes, the wait registration is released on the thread pool.
            tcs.Task.ContinueWith((_, state) => ((RegisteredWaitHandle)state).Unregister(null),
                registration, System.Threading.Tasks.TaskScheduler.Default);
            return tcs.Task;
        }

        public override void OnBackPressed()
        {
            // Lets the popup library handle back first, passing base.OnBackPressed as the
            // fallback.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Swallows volume key-downs while the camera utility asks for
            // interception.
            if ((keyCode == Keycode.VolumeDown || keyCode == Keycode.VolumeUp) &&
                CameraPhysicalVolumeButtonUtility.ShouldAppInterceptVolumeButtons())
            {
                return true;
            }
            return base.OnKeyDown(keyCode, e);
        }

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // Every volume key-up is reported to the camera utility, whether or not its key-down
            // was swallowed, and still goes to the base handler.
            bool volumeButtonPressed = (keyCode == Keycode.VolumeDown) || (keyCode == Keycode.VolumeUp);
            if (volumeButtonPressed)
            {
                CameraPhysicalVolumeButtonUtility.VolumePressedEventOccurred();
            }
            return base.OnKeyUp(keyCode, e);
        }
    
        private static void HandleIntent(Intent intent)
        {
            var notificationData = IntentExtrasToDictionary(intent);
            // Receives null when the intent does not carry the notification marker.
            Common.Models.PushNotifications.NotificationPressed(notificationData);
        }

        private static Dictionary<string, string> IntentExtrasToDictionary(Intent intent)
        {
            // Each value is read with GetString; keys are unique since they come from the extras
            // key set.
            var extras = intent.Extras?.KeySet()?.ToDictionary(key => key, key => intent.Extras.GetString(key));
            // A dictionary is returned only when the extras contain the marker key; no extras or
            // no marker gives null.
            return (extras?.ContainsKey("DLXNOTIFICATION") ?? false) ? extras : null;
        }
    }
}
