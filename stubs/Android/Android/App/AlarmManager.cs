// Stands in for Android.App.AlarmManager of Mono.Android: alarms fire their pending intent on the main looper when due.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/AlarmManager", DoNotGenerateAcw = true)]
	public class AlarmManager : Java.Lang.Object
	{
		readonly Dictionary<PendingIntent, Action> alarms = new Dictionary<PendingIntent, Action> ();

		internal AlarmManager ()
		{
		}

		public void Set (AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel (operation);
			var now = type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup
				? SystemClock.ElapsedRealtime ()
				: DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
			Action fire = null;
			fire = () => {
				lock (alarms)
					if (!alarms.Remove (operation))
						return;
				operation.Send ();
			};
			lock (alarms)
				alarms [operation] = fire;
			new Handler (Looper.MainLooper).PostDelayed (fire, Math.Max (0, triggerAtMillis - now));
		}

		public void SetExact (AlarmType type, long triggerAtMillis, PendingIntent operation) => Set (type, triggerAtMillis, operation);

		public void SetExactAndAllowWhileIdle (AlarmType type, long triggerAtMillis, PendingIntent operation) => Set (type, triggerAtMillis, operation);

		public void Cancel (PendingIntent operation)
		{
			Action fire;
			lock (alarms) {
				if (!alarms.TryGetValue (operation, out fire))
					return;
				alarms.Remove (operation);
			}
			new Handler (Looper.MainLooper).RemoveCallbacks (fire);
		}
	}
}
