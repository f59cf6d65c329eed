// Stands in for Android.Provider.Settings of Mono.Android: the device settings, read through a ContentResolver.
using Android.Content;
using Android.Runtime;

namespace Android.Provider
{
	[Register ("android/provider/Settings", DoNotGenerateAcw = true)]
	public sealed class Settings : Java.Lang.Object
	{
		public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

		[Register ("android/provider/Settings$Secure", DoNotGenerateAcw = true)]
		public sealed class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			/// <summary>The setting's value; android_id is this installation's id, made once and kept.</summary>
			public static string GetString (ContentResolver resolver, string name) => resolver.GetSetting (name);
		}

		[Register ("android/provider/Settings$Global", DoNotGenerateAcw = true)]
		public sealed class Global : Java.Lang.Object
		{
			public const string AnimatorDurationScale = "animator_duration_scale";

			public static float GetFloat (ContentResolver cr, string name, float def)
			{
				var value = cr.GetSetting (name);
				// Parsed as a .NET float in the invariant culture, so a value that Java's
				// Float.parseFloat reads, such as 2f or a hex float, gives def here.
				return value != null && float.TryParse (value, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : def;
			}
		}

		[Register ("android/provider/Settings$System", DoNotGenerateAcw = true)]
		public sealed class System : Java.Lang.Object
		{
			public static Android.Net.Uri DefaultNotificationUri => Android.Net.Uri.Parse ("content://settings/system/notification_sound");
		}
	}
}
