// Stands in for Xamarin.Essentials' ConnectionProfile: the kind of a network connection.
namespace Xamarin.Essentials
{
    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }
}
