// Stands in for Android.Net.Wifi.WifiConfiguration of Mono.Android.
using Android.Runtime;

namespace Android.Net.Wifi
{
	[Register ("android/net/wifi/WifiConfiguration", DoNotGenerateAcw = true)]
	public class WifiConfiguration : Java.Lang.Object
	{
		public string Ssid { get; set; }
		public string PreSharedKey { get; set; }
		public int NetworkId { get; set; } = -1;
	}
}
