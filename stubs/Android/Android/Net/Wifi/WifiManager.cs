// Stands in for Android.Net.Wifi.WifiManager of Mono.Android: this machine has no wifi radio to manage: no network is
// configured and none can be joined.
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

		public bool IsWifiEnabled => false;

		public WifiInfo ConnectionInfo { get; } = new WifiInfo ();

		public IList<WifiConfiguration> ConfiguredNetworks => new List<WifiConfiguration> ();

		public bool Is5GHzBandSupported () => false;

		public int AddNetwork (WifiConfiguration config) => -1;

		public bool RemoveNetwork (int netId) => false;

		public bool EnableNetwork (int netId, bool attemptConnect) => false;

		public bool DisableNetwork (int netId) => false;

		public bool Disconnect () => false;

		public bool Reconnect () => false;
	}
}
