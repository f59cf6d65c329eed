// Stands in for Xamarin.Essentials' GeolocationRequest: how exact and how soon a position is wanted.
using System;

namespace Xamarin.Essentials
{
    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; } = GeolocationAccuracy.Default;
        public TimeSpan Timeout { get; set; }
    }
}
