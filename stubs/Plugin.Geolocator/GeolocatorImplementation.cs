// Stands in for Plugin.Geolocator.GeolocatorImplementation of Xam.Plugin.Geolocator: the host this runs on has no
// GPS or network location provider, so no location is available.
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
	public class GeolocatorImplementation : IGeolocator
	{
		public bool IsGeolocationAvailable => false;
	}
}
