// Stands in for Firebase.Iid.FirebaseInstanceId (Xamarin.Firebase.Iid): the device's push token. Getting one needs
// Google Play services, which this machine does not have: the task fails as it does on a device without them.
using Android.Gms.Tasks;
using Android.Runtime;

namespace Firebase.Iid
{
	[Register ("com/google/firebase/iid/FirebaseInstanceId", DoNotGenerateAcw = true)]
	public sealed class FirebaseInstanceId : Java.Lang.Object
	{
		static FirebaseInstanceId s_instance;

		FirebaseInstanceId ()
		{
		}

		public static FirebaseInstanceId Instance => s_instance ?? (s_instance = new FirebaseInstanceId ());

		public Task GetInstanceId () => Task.Failed (new Java.IO.IOException ("SERVICE_NOT_AVAILABLE"));
	}
}
