// Stands in for Java.Interop.IJavaPeerable (Java.Interop.dll of Xamarin.Android).
namespace Java.Interop
{
	public interface IJavaPeerable
	{
		JniObjectReference PeerReference { get; }
		JniPeerMembers JniPeerMembers { get; }
	}
}
