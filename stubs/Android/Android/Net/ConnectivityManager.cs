// Stands in for Android.Net.ConnectivityManager of Mono.Android: the networks of this machine. The active network is
// the machine's network (wifi when an interface is up, loopback too: the app's servers here are on this machine, and the
// phone is not in airplane mode). In airplane mode the radios are off: Xamarin.Essentials' Connectivity reports no
// network, and no HTTP request of the process connects (the process's default proxy, which every HttpClient the app makes
// uses, then leads nowhere) but while the phone is on a wifi network it joined. A wifi asked for with a
// WifiNetworkSpecifier is joined when it is among WifiManager.ReachableNetworks with that passphrase (the phone is then on
// it, reached as this machine's network); a wrong passphrase is refused at once (OnUnavailable), a network out of reach
// hears OnUnavailable when the request times out.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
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
		/// The phone in airplane mode: no network is up, and the app's requests fail.
		/// </summary>
		public static bool AirplaneMode {
			get => Xamarin.Essentials.Connectivity.AirplaneMode;
			set => Xamarin.Essentials.Connectivity.AirplaneMode = value;
		}

		static bool IsUp => !AirplaneMode && NetworkInterface.GetAllNetworkInterfaces ().Any (n => n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus == OperationalStatus.Unknown && n.NetworkInterfaceType == NetworkInterfaceType.Loopback);

		// Installed as the stand-in loads, before the app makes a request: a handler takes the default proxy when it first sends.
		[ModuleInitializer]
		internal static void InstallRadio () => HttpClient.DefaultProxy = new RadioProxy (HttpClient.DefaultProxy);

		/// <summary>
		/// The machine's proxy while the radios are on; in airplane mode (off a joined wifi) a socket that takes no
		/// connection, so a request fails as one does on a phone with its radios off.
		/// </summary>
		sealed class RadioProxy : IWebProxy
		{
			readonly IWebProxy machine;
			readonly Socket nowhere = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			readonly System.Uri nowhereUri;

			public RadioProxy (IWebProxy machine)
			{
				this.machine = machine;
				nowhere.Bind (new IPEndPoint (IPAddress.Loopback, 0));
				nowhereUri = new System.Uri ("http://" + nowhere.LocalEndPoint);
			}

			static bool Off => AirplaneMode && Wifi.WifiManager.ConnectedSsid == null;

			public ICredentials Credentials { get => machine.Credentials; set => machine.Credentials = value; }

			public System.Uri GetProxy (System.Uri destination) => Off ? nowhereUri : machine.GetProxy (destination);

			public bool IsBypassed (System.Uri host) => !Off && machine.IsBypassed (host);
		}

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
