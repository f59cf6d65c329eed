// Stands in for Xamarin.Essentials' Location: a position in degrees (WGS 84).
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Unlike Xamarin.Essentials' Location, this stub has no Altitude, Speed or Course.
    /// </summary>
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
