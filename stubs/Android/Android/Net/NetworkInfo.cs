// Stands in for Android.Net.NetworkInfo of Mono.Android.
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/NetworkInfo", DoNotGenerateAcw = true)]
	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo (ConnectivityType type, bool connected)
		{
			Type = type;
			IsConnected = connected;
		}

		public ConnectivityType Type { get; }
		public bool IsConnected { get; }
		/// <summary>
		/// There is no connecting state here: both follow IsConnected.
		/// </summary>
		public bool IsConnectedOrConnecting => IsConnected;
		public bool IsAvailable => IsConnected;
	}
}
