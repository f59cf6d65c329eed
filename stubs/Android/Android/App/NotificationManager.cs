// Stands in for Android.App.NotificationManager of Mono.Android: the notifications shown, by id; each one posted is
// written to the output of this process.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/NotificationManager", DoNotGenerateAcw = true)]
	public class NotificationManager : Java.Lang.Object
	{
		readonly Dictionary<int, Notification> active = new Dictionary<int, Notification> ();
		readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel> ();

		internal NotificationManager ()
		{
		}

		public void CreateNotificationChannel (NotificationChannel channel)
		{
			lock (channels)
				channels [channel.Id] = channel;
		}

		public NotificationChannel GetNotificationChannel (string channelId)
		{
			lock (channels)
				return channels.TryGetValue (channelId, out var channel) ? channel : null;
		}

		public void Notify (int id, Notification notification)
		{
			lock (active)
				active [id] = notification;
			Console.WriteLine ($"Notification {id}: {notification.Title} - {notification.Text}");
		}

		public void Cancel (int id)
		{
			lock (active)
				active.Remove (id);
		}

		public void CancelAll ()
		{
			lock (active)
				active.Clear ();
		}

		public bool AreNotificationsEnabled () => true;
	}
}
