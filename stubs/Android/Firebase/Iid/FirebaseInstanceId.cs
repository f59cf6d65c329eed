// Stands in for Firebase.Iid.FirebaseInstanceId (Xamarin.Firebase.Iid): the device's push token. There are no Play
// services here to hand one out: the instance id and its token are made once for the install and kept, as Firebase
// keeps them, in the app's shared preferences (com.google.android.gms.appid), so every start on the same data gets the
// same token; the task is complete with them.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.Runtime;

namespace Firebase.Iid
{
	[Register ("com/google/firebase/iid/FirebaseInstanceId", DoNotGenerateAcw = true)]
	public sealed class FirebaseInstanceId : Java.Lang.Object
	{
		static FirebaseInstanceId s_instance;
		static readonly object s_lock = new object ();

		FirebaseInstanceId ()
		{
		}

		public static FirebaseInstanceId Instance => s_instance ?? (s_instance = new FirebaseInstanceId ());

		public Task GetInstanceId ()
		{
			var preferences = Application.Context.GetSharedPreferences ("com.google.android.gms.appid", FileCreationMode.Private);
			lock (s_lock) {
				var id = preferences.GetString ("id", null);
				var token = preferences.GetString ("token", null);
				if (id == null || token == null) {
					id = Convert.ToBase64String (Guid.NewGuid ().ToByteArray (), 0, 8).TrimEnd ('=').Replace ('+', '-').Replace ('/', '_');
					token = id + ":" + Guid.NewGuid ().ToString ("N") + Guid.NewGuid ().ToString ("N");
					preferences.Edit ().PutString ("id", id).PutString ("token", token).Commit ();
				}
				return Task.Completed (new InstanceIdResult (id, token));
			}
		}

		sealed class InstanceIdResult : Java.Lang.Object, IInstanceIdResult
		{
			public InstanceIdResult (string id, string token)
			{
				Id = id;
				Token = token;
			}

			public string Id { get; }
			public string Token { get; }
		}
	}
}
