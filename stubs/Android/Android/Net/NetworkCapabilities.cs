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

		/// <summary>
		/// The bandwidth estimate of a connected network. Android's wifi gives a connected network 1048576 kbps each way
		/// until it measures one; the machine's network (capabilities are made only while an interface is up) gets the same.
		/// </summary>
		public int LinkUpstreamBandwidthKbps => 1024 * 1024;

		public int LinkDownstreamBandwidthKbps => 1024 * 1024;

		public bool HasTransport (TransportType transportType) => transport == transportType;

		public bool HasCapability (NetCapability capability) => capabilities.Contains (capability);
	}
}
