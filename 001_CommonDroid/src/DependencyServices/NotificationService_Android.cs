/*
 * Builds and shows Android system notifications for the app, either at once or after a delay
 * through AlarmManager. CreateNotificationChannel has to run before sending on Android 8 and
 * newer, because notifications there are posted to the CHANNELID channel. SendNotification turns a
 * key/value dictionary into a Notification through CreateNotification and hands it to Send. The
 * nested settings class chooses the icons and the deep-link URI scheme from the package name, so
 * tapping a notification opens an ACTION_VIEW intent carrying every data entry as an extra.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Common.DependencyServices;
using AndroidX.Core.Content;
using Android.Net;

namespace Common.Droid.DependencyServices
{
	public class NotificationService_Android
	{
		const string CHANNELID = "calbedex_notifications";

		/// <summary>
		/// Per-app values picked from the package name; an unknown package throws
		/// NotImplementedException, so no notification can be built for it.
		/// </summary>
		class AppSpecificNotificationSettings
		{
			public string SmallIcon;
			public string LargeIcon;
			public string NotificationDataScheme; // used to send user to correct part of app

			public AppSpecificNotificationSettings()
			{
				var packageName = Application.Context.PackageName;
				// Checks run in this order using substring matches, so the first matching package
				// name wins.
				if (packageName.Contains("air.dk.calbedex.daluxqa"))
					SetupFieldSpecificData();
				else if (packageName.Contains("air.com.calbedex.daluxfm"))
					SetupFMSpecificData();
				else if (packageName.Contains("com.calbedex.helpdesk"))
					SetupHelpDeskSpecificData();
				else
					throw new System.NotImplementedException(packageName + " needs to implement AppSpecificNotificationSettings");

				NotificationDataScheme += ":DLXNOTIFICATION"; // since we only handle the url and not any specific host, we can safely put this into the url
			}

			void SetupFieldSpecificData()
			{
				NotificationDataScheme = "daluxfieldnotification";
				SmallIcon = "ic_stat_onesignal_default";
				LargeIcon = ""; // large icon to use on android
			}

			void SetupFMSpecificData()
			{
				NotificationDataScheme = "daluxfmnotification";
				SmallIcon = "ic_stat_onesignal_default";
				LargeIcon = ""; // large icon to use on android
			}

			void SetupHelpDeskSpecificData()
			{
				NotificationDataScheme = "daluxhelpdesknotification";
				SmallIcon = "ic_stat_onesignal_default";
				LargeIcon = ""; // large icon to use on android
			}
		}

		public static void CreateNotificationChannel()
		{
			// Before Android 8 (O) channels do not exist, and GetNotificationBuilder sets sound,
			// vibration and priority itself instead.
			if (Build.VERSION.SdkInt < BuildVersionCodes.O)
				return;

			// oreo and above need a notification channel
			var channelName = "Calbedex Notifications";
			var channelDescription = "Receive notifications from the app.";
			var importance = NotificationImportance.High;
			var channel = new NotificationChannel(CHANNELID, channelName, importance) { Description = channelDescription };
			var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
			notificationManager?.CreateNotificationChannel(channel);
		}

		#region Notification send and creation methods
		/// <summary>
		/// Nothing is sent when the data lacks a "title" or "body" entry. notificationID identifies
		/// the notification, so sending again with the same ID replaces the one shown.
		/// </summary>
		public static void SendNotification(Dictionary<string, string> data, int notificationID, long secondsAfterNow = 0)
		{
			var notification = CreateNotification(data, notificationID);
			if (notification == null)
				return;

			Send(notification, notificationID, secondsAfterNow);
		}


		static void Send(Notification notification, int notificationID, long secondsAfterNow)
		{
			// Only exactly 0 shows the notification at once; any other value schedules it through
			// AlarmManager.
			if (secondsAfterNow == 0)
			{
				var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
				notificationManager?.Notify(notificationID, notification);
			}
			else
			{
				var alarmManager = Application.Context.GetSystemService(Context.AlarmService) as AlarmManager;
				var pendingIntent = LocalNotificationService_Android.CreatePendingIntent(notificationID, notification);
				// The delay counts from elapsed time since boot, and the alarm wakes the device.
				// Example: secondsAfterNow 90 fires 90000 ms after now.
				alarmManager?.Set(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + secondsAfterNow * 1000, pendingIntent);
			}
		}

		static Notification CreateNotification(Dictionary<string, string> data, int notificationID)
		{
			if (!data.TryGetValue("title", out string title) || !data.TryGetValue("body", out string body))
				return null;

			var appSettings = new AppSpecificNotificationSettings();

			var notificationDataUri = Uri.Parse(appSettings.NotificationDataScheme);
			var resultIntent = new Intent(Intent.ActionView, notificationDataUri).AddFlags(ActivityFlags.NewTask);
			// add extra data to intent
			var bundle = new Bundle();
			// Every data entry, title and body included, is copied into the intent extras so the
			// opened activity can read them.
			foreach(var (key, value) in data)
				bundle.PutString(key, value);
			resultIntent.PutExtras(bundle);
			// notificationID is also the request code, and UpdateCurrent replaces the extras of an
			// existing pending intent with the same ID.
			var resultPendingIntent = PendingIntent.GetActivity(Application.Context, notificationID, resultIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

			// The icon is looked up by name in this package's drawables; GetIdentifier returns 0
			// when the name is not found.
			var smallIconId = Application.Context.Resources.GetIdentifier(appSettings.SmallIcon, "drawable", Application.Context.PackageName);
			var builder = GetNotificationBuilder()
				.SetContentIntent(resultPendingIntent)
				.SetContentTitle(title)
				.SetContentText(body)
				.SetStyle(new Notification.BigTextStyle().BigText(body))
				.SetAutoCancel(true)
				.SetSmallIcon(smallIconId)
				.SetColor(ContextCompat.GetColor(Application.Context, Resource.Color.primary))
				.SetShowWhen(true);

			// set up large icon
			if (!string.IsNullOrWhiteSpace(appSettings.LargeIcon))
			{
				var iconId = Application.Context.Resources.GetIdentifier(appSettings.LargeIcon, "drawable", Application.Context.PackageName);
				var largeIcon = BitmapFactory.DecodeResource(Application.Context.Resources, iconId);
				builder.SetLargeIcon(largeIcon);
			}
			return builder.Build();
		}

		static Notification.Builder GetNotificationBuilder()
		{
			Notification.Builder builder;
			if (Build.VERSION.SdkInt < BuildVersionCodes.O)
			{
				builder = new Notification.Builder(Application.Context)
					.SetPriority((int)NotificationPriority.High)
					.SetSound(Settings.System.DefaultNotificationUri)
					.SetVibrate(new long[] { 1000, 1000 });
			}
			else
			{
				// On Android 8 and newer, sound, vibration and importance come from the channel
				// created by CreateNotificationChannel.
				builder = new Notification.Builder(Application.Context, CHANNELID);
			}
			return builder;
		}
		#endregion
	}
}
