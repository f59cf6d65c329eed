/*
 * Switches the device's Wi-Fi between the network in use and a THETA camera's own access point,
 * and is registered as the IOscNetworkClient dependency service. SwitchToThetaWifi records the
 * current network's ID and disables it, then finds or adds the camera network and connects to it.
 * SwitchToRegularNetwork later removes the camera network and re-enables the recorded one, so it
 * relies on a prior SwitchToThetaWifi call.
 */
using Android.Net.Wifi;
using Common.DependencyServices;
using Java.Lang;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.OscNetworkClient_Android))]
namespace Common.Droid.DependencyServices
{
	public class OscNetworkClient_Android : IOscNetworkClient
	{
		/// <summary>
		/// -1 until SwitchToThetaWifi finds the current network among the configured ones.
		/// </summary>
		int RegularNetworkId = -1;
		int OscNetworkId;

		public void SwitchToRegularNetwork()
		{
			var manager = (WifiManager)Application.Context.GetSystemService(Android.Content.Context.WifiService);
			manager.Disconnect();
			manager.RemoveNetwork(OscNetworkId);
			// Negative IDs mean no earlier network was recorded, so Wi-Fi is left
			// disconnected.
			if (RegularNetworkId >= 0)
			{
				manager.EnableNetwork(RegularNetworkId, true);
				manager.Reconnect();
			}
		}

		public void GoToWifiActivity()
		{
			Forms.Context.StartActivity(new Android.Content.Intent(Android.Provider.Settings.ActionWifiSettings));
		}

		public void SwitchToThetaWifi(string thetaName)
		{
			var manager = (WifiManager)Application.Context.GetSystemService(Android.Content.Context.WifiService);
			// Example: thetaName "XS001" gives SSID "THETAXS001.OSC" with password "XS001".
			var networkSSID = "THETA" + thetaName + ".OSC";
			var password = thetaName;

			var currentWifiSSID = manager.ConnectionInfo.SSID;
			OscNetworkId = -1;
			foreach (var config in manager.ConfiguredNetworks)
			{
				if (config.Ssid == currentWifiSSID)
				{
					RegularNetworkId = config.NetworkId;
					manager.DisableNetwork(config.NetworkId);
				}
				// Configured SSIDs are stored with surrounding double quotes, so the match and the
				// new configuration both add them.
				if (config.Ssid == string.Format("\"{0}\"", networkSSID))
				{
					OscNetworkId = config.NetworkId;
				}
			}

			if (OscNetworkId < 0)
			{
				// no network exists, so add it
				var conf = new WifiConfiguration();
				conf.Ssid = string.Format("\"{0}\"", networkSSID);
				conf.PreSharedKey = string.Format("\"{0}\"", password);
				OscNetworkId = manager.AddNetwork(conf);
			}

			// change to new network
			manager.Disconnect();
			manager.EnableNetwork(OscNetworkId, true);
			manager.Reconnect();
		}

		string GetWifiConnection()
		{
			var manager = (WifiManager)Application.Context.GetSystemService(Android.Content.Context.WifiService);
			return manager.ConnectionInfo.SSID;
		}
	}
}
