// Stands in for AndroidX.Core.App.NotificationManagerCompat (Xamarin.AndroidX.Core).
using Android.Content;
using Android.Runtime;

namespace AndroidX.Core.App
{
	[Register ("androidx/core/app/NotificationManagerCompat", DoNotGenerateAcw = true)]
	public sealed class NotificationManagerCompat : Java.Lang.Object
	{
		readonly Android.App.NotificationManager manager;

		NotificationManagerCompat (Android.App.NotificationManager manager)
		{
			this.manager = manager;
		}

		public static NotificationManagerCompat From (Context context) => new NotificationManagerCompat ((Android.App.NotificationManager) context.GetSystemService (Context.NotificationService));

		public bool AreNotificationsEnabled () => manager.AreNotificationsEnabled ();
	}
}
