// Stands in for Plugin.Geolocator.Abstractions.IGeolocator of Xam.Plugin.Geolocator.
namespace Plugin.Geolocator.Abstractions
{
	public interface IGeolocator
	{
		/// <summary>Whether the device has a location provider at all.</summary>
		bool IsGeolocationAvailable { get; }
	}
}
