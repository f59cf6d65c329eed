// Stands in for Android.Locations.LocationManager of Mono.Android: this machine has no location provider.
using Android.Runtime;

namespace Android.Locations
{
	[Register ("android/location/LocationManager", DoNotGenerateAcw = true)]
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";

		internal LocationManager ()
		{
		}

		public bool IsProviderEnabled (string provider) => false;
	}
}
