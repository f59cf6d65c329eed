/*
 * Posts a notification that arrives by broadcast. The intent carries a prebuilt Notification and
 * its id under the two static keys below, which the sender must use, and OnReceive passes both to
 * the system notification manager.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Common.Droid.DependencyServices
{
    [BroadcastReceiver(Exported = false)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public static string NOTIFICATION_ID = "notification_id";
        public static string NOTIFICATION = "notification";

        public override void OnReceive(Context context, Intent intent)
        {
            NotificationManager notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;

            Notification notification = (Notification)intent.GetParcelableExtra(NOTIFICATION);
            // A missing id extra falls back to 0.
            int notificationID = intent.GetIntExtra(NOTIFICATION_ID, 0);

            if (notificationManager != null)
                notificationManager.Notify(notificationID, notification);
        }
    }
}
