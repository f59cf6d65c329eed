// Stands in for Android.Net.Wifi.WifiInfo of Mono.Android: no wifi connection ("<unknown ssid>", as Android reports).
using Android.Runtime;

namespace Android.Net.Wifi
{
	[Register ("android/net/wifi/WifiInfo", DoNotGenerateAcw = true)]
	public class WifiInfo : Java.Lang.Object
	{
		internal WifiInfo ()
		{
		}

		public string SSID => "<unknown ssid>";
		public string BSSID => null;
		public int NetworkId => -1;
		public int Frequency => -1;
		public int Rssi => -127;
		public int IpAddress => 0;
	}
}
