// Stands in for Android.Net.ConnectivityType of Mono.Android.
namespace Android.Net
{
	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1,
		Bluetooth = 7,
		Ethernet = 9,
		Vpn = 17,
	}
}
