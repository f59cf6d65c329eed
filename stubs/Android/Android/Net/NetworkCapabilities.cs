// Stands in for Android.Net.NetworkCapabilities of Mono.Android.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/NetworkCapabilities", DoNotGenerateAcw = true)]
	public class NetworkCapabilities : Java.Lang.Object
	{
		readonly TransportType transport;
		readonly HashSet<NetCapability> capabilities;

		internal NetworkCapabilities (TransportType transport, params NetCapability [] capabilities)
		{
			this.transport = transport;
			this.capabilities = new HashSet<NetCapability> (capabilities);
		}

		public bool HasTransport (TransportType transportType) => transport == transportType;

		public bool HasCapability (NetCapability capability) => capabilities.Contains (capability);
	}
}
