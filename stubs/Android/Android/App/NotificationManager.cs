// Stands in for Android.App.NotificationManager of Mono.Android: the notifications shown, by id; each one posted is
// written to the output of this process, and a caller (the host, a test) can see them and tap one as the user does.
using System;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>The notifications shown.</summary>
		public Android.Service.Notification.StatusBarNotification [] GetActiveNotifications ()
		{
			lock (active)
				return active.Select (n => new Android.Service.Notification.StatusBarNotification (Android.App.Application.Context.PackageName, n.Key, n.Value)).ToArray ();
		}

		/// <summary>
		/// What the user's tap on a shown notification does: its content intent is sent, and an auto-cancel
		/// notification goes away. False when no notification of that id is shown.
		/// </summary>
		public bool Tap (int id)
		{
			Notification notification;
			lock (active) {
				if (!active.TryGetValue (id, out notification))
					return false;
				if (notification.AutoCancel)
					active.Remove (id);
			}
			notification.ContentIntent?.Send ();
			return true;
		}
	}
}
