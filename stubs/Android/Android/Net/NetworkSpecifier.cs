// Stands in for Android.Net.NetworkSpecifier of Mono.Android.
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/NetworkSpecifier", DoNotGenerateAcw = true)]
	public abstract class NetworkSpecifier : Java.Lang.Object
	{
	}
}
