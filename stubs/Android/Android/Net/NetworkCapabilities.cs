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

		/// <summary>No bandwidth estimate is made on this machine (0, as Android reports when it has none).</summary>
		public int LinkUpstreamBandwidthKbps => 0;

		public int LinkDownstreamBandwidthKbps => 0;

		public bool HasTransport (TransportType transportType) => transport == transportType;

		public bool HasCapability (NetCapability capability) => capabilities.Contains (capability);
	}
}
