// Stands in for Android.Net.ConnectivityManager of Mono.Android: the networks of this machine. The active network is
// the machine's network (wifi when an interface is up and the phone is not in airplane mode). A wifi asked for with a
// WifiNetworkSpecifier is joined when it is among WifiManager.ReachableNetworks with that passphrase (the phone is then on
// it, reached as this machine's network); a wrong passphrase is refused at once (OnUnavailable), a network out of reach
// hears OnUnavailable when the request times out.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Android.OS;
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/ConnectivityManager", DoNotGenerateAcw = true)]
	public class ConnectivityManager : Java.Lang.Object
	{
		static readonly Network s_machineNetwork = new Network ();

		internal ConnectivityManager ()
		{
		}

		/// <summary>
		/// The phone in airplane mode: no network is up.
		/// </summary>
		public static bool AirplaneMode;

		static bool IsUp => !AirplaneMode && NetworkInterface.GetAllNetworkInterfaces ().Any (n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);

		public Network ActiveNetwork => IsUp ? s_machineNetwork : null;

		public Network BoundNetworkForProcess { get; private set; }

		[Obsolete ("deprecated")]
		public NetworkInfo ActiveNetworkInfo => IsUp ? new NetworkInfo (ConnectivityType.Wifi, true) : null;

		public NetworkCapabilities GetNetworkCapabilities (Network network) => network == s_machineNetwork && IsUp ? new NetworkCapabilities (TransportType.Wifi, NetCapability.Internet, NetCapability.Validated) : null;

		public bool BindProcessToNetwork (Network network)
		{
			BoundNetworkForProcess = network;
			return network == null || network == s_machineNetwork;
		}

		public void RequestNetwork (NetworkRequest request, NetworkCallback networkCallback) => RequestNetwork (request, networkCallback, 0);

		public void RequestNetwork (NetworkRequest request, NetworkCallback networkCallback, int timeoutMs)
		{
			var handler = new Handler (Looper.MainLooper);
			if (request.NetworkSpecifier is Wifi.WifiNetworkSpecifier wifi && Wifi.WifiManager.ReachableNetworks.TryGetValue (wifi.Ssid, out var passphrase)) {
				if (passphrase == wifi.Passphrase) {
					Wifi.WifiManager.ConnectedSsid = wifi.Ssid;
					handler.Post (() => networkCallback.OnAvailable (s_machineNetwork));
				} else
					handler.Post (networkCallback.OnUnavailable);
			} else if (request.NetworkSpecifier == null && IsUp)
				handler.Post (() => networkCallback.OnAvailable (s_machineNetwork));
			else
				handler.PostDelayed (networkCallback.OnUnavailable, Math.Max (0, timeoutMs));
		}

		public void RegisterNetworkCallback (NetworkRequest request, NetworkCallback networkCallback)
		{
			if (IsUp)
				new Handler (Looper.MainLooper).Post (() => networkCallback.OnAvailable (s_machineNetwork));
		}

		public void UnregisterNetworkCallback (NetworkCallback networkCallback)
		{
		}

		[Register ("android/net/ConnectivityManager$NetworkCallback", DoNotGenerateAcw = true)]
		public class NetworkCallback : Java.Lang.Object
		{
			public virtual void OnAvailable (Network network)
			{
			}

			public virtual void OnLost (Network network)
			{
			}

			public virtual void OnUnavailable ()
			{
			}

			public virtual void OnCapabilitiesChanged (Network network, NetworkCapabilities networkCapabilities)
			{
			}
		}
	}
}
