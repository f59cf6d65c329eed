// Stands in for Android.Telephony.DataConnectionStatus of Mono.Android.
namespace Android.Telephony
{
	public enum DataConnectionStatus
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Suspended = 3,
	}
}
