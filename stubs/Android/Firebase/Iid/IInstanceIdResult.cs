// Stands in for Firebase.Iid.IInstanceIdResult (Xamarin.Firebase.Iid).
using Android.Runtime;

namespace Firebase.Iid
{
	[Register ("com/google/firebase/iid/InstanceIdResult", "", "Firebase.Iid.IInstanceIdResultInvoker")]
	public interface IInstanceIdResult : IJavaObject
	{
		string Id { get; }
		string Token { get; }
	}
}
