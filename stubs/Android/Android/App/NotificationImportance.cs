// Stands in for Android.App.NotificationImportance of Mono.Android.
namespace Android.App
{
	public enum NotificationImportance
	{
		None = 0,
		Min = 1,
		Low = 2,
		Default = 3,
		High = 4,
		Max = 5,
	}
}
