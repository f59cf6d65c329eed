// Stands in for Android.Service.Notification.StatusBarNotification of Mono.Android: a notification that is shown,
// with its id and the package that posted it.
using System;
using Android.Runtime;

namespace Android.Service.Notification
{
	[Register ("android/service/notification/StatusBarNotification", DoNotGenerateAcw = true)]
	public class StatusBarNotification : Java.Lang.Object
	{
		internal StatusBarNotification (string packageName, int id, Android.App.Notification notification)
		{
			PackageName = packageName;
			Id = id;
			Notification = notification;
		}

		public string PackageName { get; }

		public int Id { get; }

		public Android.App.Notification Notification { get; }
	}
}
