// Stands in for Android.Net.Network of Mono.Android.
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/Network", DoNotGenerateAcw = true)]
	public class Network : Java.Lang.Object
	{
		internal Network ()
		{
		}
	}
}
