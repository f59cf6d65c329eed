// Stands in for WindowsAzure.Messaging.NotificationHub (Xamarin.Azure.NotificationHubs.Android): registers the device's
// push token with the hub. The hub service is not reachable from this machine: registering fails.
using Android.Content;
using Android.Runtime;

namespace WindowsAzure.Messaging
{
	[Register ("com/microsoft/windowsazure/messaging/NotificationHub", DoNotGenerateAcw = true)]
	public class NotificationHub : Java.Lang.Object
	{
		public NotificationHub (string notificationHubPath, string connectionString, Context context)
		{
			Path = notificationHubPath;
		}

		public string Path { get; }

		public Java.Lang.Object Register (string pnsHandle, params string [] tags)
		{
			throw new Java.Lang.Exception ("The notification hub service is not reachable from this machine.");
		}
	}
}
