// Stands in for Android.Net.NetCapability of Mono.Android.
namespace Android.Net
{
	public enum NetCapability
	{
		Internet = 12,
		NotRestricted = 13,
		NotVpn = 15,
		Validated = 16,
	}
}
