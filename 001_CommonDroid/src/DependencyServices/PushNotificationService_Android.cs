/*
 * Connects the device to an Azure Notification Hub using its Firebase token and handles incoming
 * Firebase messages. Start and Stop both run FCMService.RegisterDevice on the thread pool. Start
 * passes the caller's tags, and Stop re-registers with a single empty tag rather than removing the
 * registration. The service ignores messages without data, passes silent ones to PushNotifications
 * and shows the rest through NotificationService_Android.
 */
using System;
using Android.App;
using Android.Gms.Extensions;
using Android.OS;
using Common.DependencyServices;
using Common.Utilities;
using Common.Models;
using Firebase.Iid;
using Firebase.Messaging;
using System.Collections.Generic;
using System.Linq;
using WindowsAzure.Messaging;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.PushNotificationService_Android))]
namespace Common.Droid.DependencyServices
{
    public class PushNotificationService_Android : IPushNotificationService
    {
        public System.Threading.Tasks.Task Start(string hubName, string connectionString, params string[] tags)
        {
            return System.Threading.Tasks.Task.Run(() => FCMService.RegisterDevice(hubName, connectionString, tags));
        }

        public System.Threading.Tasks.Task Stop(string hubName, string connectionString)
        {
            return System.Threading.Tasks.Task.Run(() => FCMService.RegisterDevice(hubName, connectionString, new string[] { "" }));
        }
    }

    /// <summary>
    /// Not exported, so only the Firebase messaging and instance ID intent filters deliver work to
    /// it.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FCMService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            // Only the data payload is used; a message whose data is empty returns without any
            // effect.
            Dictionary<string, string> data = message.Data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            if (data.Count == 0)
            {
                return;
            }

            var silentNotification = PushNotifications.IsSilentNotification(data);
            // A random int from a GUID hash gives each shown notification its own id, so new
            // notifications do not normally replace earlier ones.
            var id = Guid.NewGuid().GetHashCode();

            if (!silentNotification)
            {
                // Show notification (not silent)
                NotificationService_Android.SendNotification(data, id);
            }
            else
            {
                PushNotifications.ReceivedSilentNotification(data);
            }
        }

        public static async System.Threading.Tasks.Task RegisterDevice(string hubName, string connectionString, params string[] tags)
        {
            // The notification channel is created before the connectivity check, so it exists even
            // when registration is skipped offline.
            NotificationService_Android.CreateNotificationChannel();

            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                return;
            }

            try
            {
                // The current Firebase instance token is registered with the hub together with the
                // given tags.
                string token = (await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>()).Token;
                NotificationHub hub = new NotificationHub(hubName, connectionString, Platform.AppContext);
                hub.Register(token, tags);
            }
            catch (System.Exception e)
            {
                // Failures are reported and swallowed, so the tasks returned by Start and Stop
                // complete normally.
                CrashReporting.ReportError(e);
            }
        }
    }
}
