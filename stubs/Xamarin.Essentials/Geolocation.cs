// Stands in for Xamarin.Essentials' Geolocation. This machine has no location hardware: there is no
// last known position, and asking for the current one fails as on a device whose location is off.
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult<Location>(null);
        }

        public static Task<Location> GetLocationAsync()
        {
            return GetLocationAsync(new GeolocationRequest());
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return GetLocationAsync(request, CancellationToken.None);
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancellationToken)
        {
            return Task.FromException<Location>(new FeatureNotEnabledException("Location services are not available on this machine."));
        }
    }
}
