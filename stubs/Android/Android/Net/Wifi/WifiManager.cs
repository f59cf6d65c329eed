// Stands in for Android.Net.Wifi.WifiManager of Mono.Android: the phone's wifi radio. The networks in reach (name and
// WPA2 passphrase) are a setting; the phone is on none until the app joins one through ConnectivityManager.RequestNetwork
// with a WifiNetworkSpecifier. A joined network is this machine's network (address 127.0.0.1).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Net.Wifi
{
	[Register ("android/net/wifi/WifiManager", DoNotGenerateAcw = true)]
	public class WifiManager : Java.Lang.Object
	{
		internal WifiManager ()
		{
		}

		/// <summary>
		/// The wifi networks in reach of the phone: name → WPA2 passphrase.
		/// </summary>
		public static readonly Dictionary<string, string> ReachableNetworks = new Dictionary<string, string> ();

		/// <summary>
		/// Whether the phone's radio has the 5 GHz band.
		/// </summary>
		public static bool Supports5GHz;

		/// <summary>
		/// The network the phone is on (null: none).
		/// </summary>
		public static string ConnectedSsid;

		public bool IsWifiEnabled => false;

		public WifiInfo ConnectionInfo => new WifiInfo (ConnectedSsid);

		public IList<WifiConfiguration> ConfiguredNetworks => new List<WifiConfiguration> ();

		public bool Is5GHzBandSupported () => Supports5GHz;

		public int AddNetwork (WifiConfiguration config) => -1;

		public bool RemoveNetwork (int netId) => false;

		public bool EnableNetwork (int netId, bool attemptConnect) => false;

		public bool DisableNetwork (int netId) => false;

		public bool Disconnect () => false;

		public bool Reconnect () => false;
	}
}
