// Stands in for Android.App.NotificationChannel of Mono.Android.
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/NotificationChannel", DoNotGenerateAcw = true)]
	public sealed class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel (string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
			Importance = importance;
		}

		public string Id { get; }
		/// <summary>
		/// Read-only here, unlike Android, where setName changes a channel's name.
		/// </summary>
		public string Name { get; }
		public NotificationImportance Importance { get; set; }
		public string Description { get; set; }
		public bool ShouldVibrate { get; private set; }

		public void EnableVibration (bool vibration) => ShouldVibrate = vibration;
	}
}
