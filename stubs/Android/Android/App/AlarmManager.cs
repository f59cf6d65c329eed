// Stands in for Android.App.AlarmManager of Mono.Android: alarms fire their pending intent on the main looper when due.
// A caller (the host, a test) can see the alarms set and let time pass for them (Elapse).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/AlarmManager", DoNotGenerateAcw = true)]
	public class AlarmManager : Java.Lang.Object
	{
		readonly Dictionary<PendingIntent, (Action Fire, DateTimeOffset Due)> alarms = new Dictionary<PendingIntent, (Action, DateTimeOffset)> ();

		internal AlarmManager ()
		{
		}

		public void Set (AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel (operation);
			var now = type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup
				? SystemClock.ElapsedRealtime ()
				: DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
			var delay = Math.Max (0, triggerAtMillis - now);
			Action fire = null;
			fire = () => {
				lock (alarms)
					if (!alarms.Remove (operation))
						return;
				operation.Send ();
			};
			lock (alarms)
				alarms [operation] = (fire, DateTimeOffset.UtcNow.AddMilliseconds (delay));
			new Handler (Looper.MainLooper).PostDelayed (fire, delay);
		}

		public void SetExact (AlarmType type, long triggerAtMillis, PendingIntent operation) => Set (type, triggerAtMillis, operation);

		public void SetExactAndAllowWhileIdle (AlarmType type, long triggerAtMillis, PendingIntent operation) => Set (type, triggerAtMillis, operation);

		public void Cancel (PendingIntent operation)
		{
			Action fire;
			lock (alarms) {
				if (!alarms.TryGetValue (operation, out var alarm))
					return;
				fire = alarm.Fire;
				alarms.Remove (operation);
			}
			new Handler (Looper.MainLooper).RemoveCallbacks (fire);
		}

		/// <summary>The alarms set and not yet gone off, with the time each is due.</summary>
		public IReadOnlyList<(PendingIntent Operation, DateTimeOffset Due)> Alarms {
			get {
				lock (alarms)
					return alarms.Select (a => (a.Key, a.Value.Due)).ToList ();
			}
		}

		/// <summary>As if that much time had passed: the alarms due by then go off now, on the main looper.</summary>
		public void Elapse (TimeSpan time)
		{
			var until = DateTimeOffset.UtcNow + time;
			var handler = new Handler (Looper.MainLooper);
			foreach (var (operation, due) in Alarms.Where (a => a.Due <= until)) {
				Action fire;
				lock (alarms) {
					if (!alarms.TryGetValue (operation, out var alarm))
						continue;
					fire = alarm.Fire;
				}
				handler.RemoveCallbacks (fire);
				handler.Post (fire);
			}
		}
	}
}
