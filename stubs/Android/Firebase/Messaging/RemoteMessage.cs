// Stands in for Firebase.Messaging.RemoteMessage (Xamarin.Firebase.Messaging): a push message and its data.
using System.Collections.Generic;
using Android.Runtime;

namespace Firebase.Messaging
{
	[Register ("com/google/firebase/messaging/RemoteMessage", DoNotGenerateAcw = true)]
	public sealed class RemoteMessage : Java.Lang.Object
	{
		public RemoteMessage (IDictionary<string, string> data)
		{
			Data = new Dictionary<string, string> (data);
		}

		public IDictionary<string, string> Data { get; }

		public string MessageId { get; set; }
	}
}
