// Stands in for Android.Net.Wifi.WifiInfo of Mono.Android: the wifi connection. Without one Android reports
// "<unknown ssid>" and address 0; a joined network's name comes in quotes, its address is this machine's 127.0.0.1.
using Android.Runtime;

namespace Android.Net.Wifi
{
	[Register ("android/net/wifi/WifiInfo", DoNotGenerateAcw = true)]
	public class WifiInfo : Java.Lang.Object
	{
		readonly string ssid;

		internal WifiInfo (string ssid = null)
		{
			this.ssid = ssid;
		}

		public string SSID => ssid == null ? "<unknown ssid>" : "\"" + ssid + "\"";
		public string BSSID => null;
		public int NetworkId => -1;
		public int Frequency => -1;
		public int Rssi => -127;
		// The address's octets in little-endian order, as Android gives them: 127.0.0.1.
		public int IpAddress => ssid == null ? 0 : 0x0100007F;
	}
}
