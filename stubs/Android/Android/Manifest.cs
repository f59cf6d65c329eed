// Stands in for Android.Manifest of Mono.Android: permission names.
using Android.Runtime;

namespace Android
{
	[Register ("android/Manifest", DoNotGenerateAcw = true)]
	public sealed class Manifest : Java.Lang.Object
	{
		[Register ("android/Manifest$permission", DoNotGenerateAcw = true)]
		public sealed class Permission : Java.Lang.Object
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Camera = "android.permission.CAMERA";
			public const string Flashlight = "android.permission.FLASHLIGHT";
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
			public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
			public const string Bluetooth = "android.permission.BLUETOOTH";
			public const string Internet = "android.permission.INTERNET";
		}
	}
}
