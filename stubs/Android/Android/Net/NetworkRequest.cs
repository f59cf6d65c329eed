// Stands in for Android.Net.NetworkRequest of Mono.Android: the network asked for.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/NetworkRequest", DoNotGenerateAcw = true)]
	public class NetworkRequest : Java.Lang.Object
	{
		NetworkRequest (Builder builder)
		{
			Transports = new List<TransportType> (builder.transports);
			Capabilities = new List<NetCapability> (builder.capabilities);
			NetworkSpecifier = builder.specifier;
		}

		public IList<TransportType> Transports { get; }
		public IList<NetCapability> Capabilities { get; }
		public NetworkSpecifier NetworkSpecifier { get; }

		[Register ("android/net/NetworkRequest$Builder", DoNotGenerateAcw = true)]
		public class Builder : Java.Lang.Object
		{
			internal readonly List<TransportType> transports = new List<TransportType> ();
			/// <summary>
			/// Starts empty, where Android's builder starts with the internet, not-restricted,
			/// trusted and not-VPN capabilities, so removing one of those here changes nothing.
			/// </summary>
			internal readonly List<NetCapability> capabilities = new List<NetCapability> ();
			internal NetworkSpecifier specifier;

			public Builder AddTransportType (TransportType transportType)
			{
				transports.Add (transportType);
				return this;
			}

			public Builder AddCapability (NetCapability capability)
			{
				capabilities.Add (capability);
				return this;
			}

			public Builder RemoveCapability (NetCapability capability)
			{
				capabilities.Remove (capability);
				return this;
			}

			public Builder SetNetworkSpecifier (NetworkSpecifier networkSpecifier)
			{
				specifier = networkSpecifier;
				return this;
			}

			public NetworkRequest Build () => new NetworkRequest (this);
		}
	}
}
