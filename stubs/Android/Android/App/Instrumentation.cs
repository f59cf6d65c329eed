// Stands in for Android.App.Instrumentation of Mono.Android: what the system does to an activity, for the host to call.
using System;
using System.Threading;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Instrumentation", DoNotGenerateAcw = true)]
	public class Instrumentation : Java.Lang.Object
	{
		/// <summary>Runs the action on the main looper's thread and waits for it.</summary>
		public virtual void RunOnMainSync (Action runner)
		{
			Looper.MainLooper.SynchronizationContext.Send (_ => runner (), null);
		}

		public virtual void CallActivityOnCreate (Activity activity, Bundle icicle) => activity.PerformCreate (icicle);
		public virtual void CallActivityOnStart (Activity activity) => activity.PerformStart ();
		public virtual void CallActivityOnResume (Activity activity) => activity.PerformResume ();
		public virtual void CallActivityOnPause (Activity activity) => activity.PerformPause ();
		public virtual void CallActivityOnStop (Activity activity) => activity.PerformStop ();
		public virtual void CallActivityOnDestroy (Activity activity) => activity.PerformDestroy ();
		public virtual void CallActivityOnNewIntent (Activity activity, Android.Content.Intent intent) => activity.PerformNewIntent (intent);
	}
}
