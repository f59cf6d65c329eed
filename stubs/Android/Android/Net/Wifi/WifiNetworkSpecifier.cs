// Stands in for Android.Net.Wifi.WifiNetworkSpecifier of Mono.Android: a wifi network by name and passphrase.
using Android.Runtime;

namespace Android.Net.Wifi
{
	[Register ("android/net/wifi/WifiNetworkSpecifier", DoNotGenerateAcw = true)]
	public sealed class WifiNetworkSpecifier : NetworkSpecifier
	{
		WifiNetworkSpecifier (string ssid, string passphrase)
		{
			Ssid = ssid;
			Passphrase = passphrase;
		}

		public string Ssid { get; }
		internal string Passphrase { get; }

		[Register ("android/net/wifi/WifiNetworkSpecifier$Builder", DoNotGenerateAcw = true)]
		public sealed class Builder : Java.Lang.Object
		{
			string ssid;
			string passphrase;

			public Builder SetSsid (string ssid)
			{
				this.ssid = ssid;
				return this;
			}

			/// <summary>
			/// Any passphrase is kept as given, where Android rejects one that is null or not
			/// ASCII.
			/// </summary>
			public Builder SetWpa2Passphrase (string passphrase)
			{
				this.passphrase = passphrase;
				return this;
			}

			public WifiNetworkSpecifier Build ()
			{
				if (string.IsNullOrEmpty (ssid))
					throw new Java.Lang.IllegalStateException ("one of setSsid() or setSsidPattern() must be invoked");
				return new WifiNetworkSpecifier (ssid, passphrase);
			}
		}
	}
}
