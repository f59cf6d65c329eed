/*
 * Schedules and clears local notifications identified by an integer id. ScheduleNotification packs
 * the title, the body and a marker entry into the notification's data map, then hands the map, the
 * id and the delay to NotificationService_Android.SendNotification. CreatePendingIntent builds the
 * broadcast to AlarmReceiver with the id as request code. CancelScheduledNotification rebuilds one
 * for the same id to cancel its alarm, and RemoveDeliveredNotification dismisses a notification
 * that is already shown.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.Models;

using Xamarin.Essentials;
using Firebase.Messaging;

using Android.OS;
using Android.Content;
using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.LocalNotificationService_Android))]
namespace Common.Droid.DependencyServices
{
    public class LocalNotificationService_Android : ILocalNotificationService
    {
        public void ScheduleNotification(Models.Notification notif, int notificationID)
        {
            // These writes change the caller's Data map and overwrite any existing title and body
            // entries.
            notif.Data["title"] = notif.Title;
            notif.Data["body"] = notif.Message;
            notif.Data["DLXNOTIFICATION"] = "DLXNOTIFICATION";

            NotificationService_Android.SendNotification(notif.Data, notificationID, notif.SecondsAfterNow);
        }

        public static PendingIntent CreatePendingIntent(int notificationID, Android.App.Notification notification = null)
        {
            var currentActivity = Platform.CurrentActivity;

            var alarmIntent = new Intent(currentActivity, typeof(AlarmReceiver));
            // Extras are added only when a notification is given, and the cancel path passes none.
            // Its intent still matches the scheduled one, because Android compares pending intents
            // by request code and intent fields, not by extras.
            if (notification != null)
            {
                alarmIntent.PutExtra(AlarmReceiver.NOTIFICATION_ID, notificationID);
                alarmIntent.PutExtra(AlarmReceiver.NOTIFICATION, notification);
            }


            var flag = PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable; // Android 12 or higher: we need to decide between explicitly mutable or immutable.
            // Using the notification id as the request code gives each id its own pending intent.
            PendingIntent pending = PendingIntent.GetBroadcast(currentActivity, notificationID, alarmIntent, flag);

            return pending;
        }

        public void ClearScheduledOrDeliveredNotification(int notificationID)
        {
            CancelScheduledNotification(notificationID);
            RemoveDeliveredNotification(notificationID);
        }

        public void CancelScheduledNotification(int notificationID)
        {
            var currentActivity = Platform.CurrentActivity;

            AlarmManager alarmManager = currentActivity.GetSystemService(Context.AlarmService) as AlarmManager;
            PendingIntent pending = CreatePendingIntent(notificationID);

            if (alarmManager != null)
                alarmManager.Cancel(pending);
        }

        public void RemoveDeliveredNotification(int notificationID)
        {
            NotificationManager notificationManager = Android.App.Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            if (notificationManager != null)
                notificationManager.Cancel(notificationID);
        }
    }
}
