// Stands in for Plugin.Geolocator.CrossGeolocator of Xam.Plugin.Geolocator: the lazily made platform geolocator.
using System;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		private static readonly Lazy<IGeolocator> s_implementation = new Lazy<IGeolocator>(() => new GeolocatorImplementation());

		/// <summary>The geolocator of this platform, made on first use.</summary>
		public static IGeolocator Current => s_implementation.Value;
	}
}
