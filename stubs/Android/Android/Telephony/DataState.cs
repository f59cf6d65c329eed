// Stands in for Android.Telephony.DataState of Mono.Android.
namespace Android.Telephony
{
	public enum DataState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Suspended = 3,
	}
}
