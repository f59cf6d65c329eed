// Stands in for Firebase.Messaging.FirebaseMessagingService (Xamarin.Firebase.Messaging): the service that receives
// push messages. No push service reaches this machine, so no message arrives by itself.
using System;
using Android.Runtime;

namespace Firebase.Messaging
{
	[Register ("com/google/firebase/messaging/FirebaseMessagingService", DoNotGenerateAcw = true)]
	public class FirebaseMessagingService : global::Android.App.Service
	{
		public FirebaseMessagingService ()
		{
		}

		protected FirebaseMessagingService (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void OnMessageReceived (RemoteMessage message)
		{
		}

		public virtual void OnNewToken (string token)
		{
		}
	}
}
