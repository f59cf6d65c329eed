// Stands in for Android.OS.Handler of Mono.Android: posts work to a looper (the main looper by default).
using System;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Handler", DoNotGenerateAcw = true)]
	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;

		public Handler ()
			: this (Looper.MyLooper () ?? Looper.MainLooper)
		{
		}

		public Handler (Looper looper)
		{
			this.looper = looper ?? throw new ArgumentNullException (nameof (looper));
		}

		public Looper Looper => looper;

		public bool Post (Action action)
		{
			looper.Post (action, 0);
			return true;
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			looper.Post (action, delayMillis);
			return true;
		}

		public void RemoveCallbacks (Action action) => looper.Remove (action);
	}
}
