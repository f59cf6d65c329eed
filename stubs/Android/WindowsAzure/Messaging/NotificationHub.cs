// Stands in for WindowsAzure.Messaging.NotificationHub (Xamarin.Azure.NotificationHubs.Android): registers the device's
// push token with the hub under tags. The hub service is not rebuilt here: the registration is taken and printed in one
// line (the hub's path, the token and the tags); as a call into Java here, it hands back a new empty object.
using System;
using System.Linq;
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
			Console.WriteLine ($"Notification hub {Path}: registered {pnsHandle} with tags {string.Join (", ", tags.Select (t => "\"" + t + "\""))}");
			return new Java.Lang.Object ();
		}
	}
}
