// Stands in for Android.App.Application of Mono.Android: the app process's global context.
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Application", DoNotGenerateAcw = true)]
	public partial class Application : ContextWrapper
	{
		static Application s_context;

		public Application ()
			: base ((Context) null)
		{
		}

		protected Application (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>The process's application context, made on first use when no Application was started.</summary>
		public static Context Context {
			get {
				// Android's process always has its Application. This stub instead makes a bare one
				// on first read, and a later OnCreate then does not replace it.
				if (s_context == null)
					Interlocked.CompareExchange (ref s_context, new Application (), null);
				return s_context;
			}
		}

		public override Context ApplicationContext => this;

		public static SynchronizationContext SynchronizationContext => Looper.MainLooper.SynchronizationContext;

		public virtual void OnCreate ()
		{
			Interlocked.CompareExchange (ref s_context, this, null);
		}

		public void RegisterActivityLifecycleCallbacks (IActivityLifecycleCallbacks callback)
		{
			Activity.LifecycleCallbacks.Add (callback);
		}

		public void UnregisterActivityLifecycleCallbacks (IActivityLifecycleCallbacks callback)
		{
			Activity.LifecycleCallbacks.Remove (callback);
		}

		[Register ("android/app/Application$ActivityLifecycleCallbacks", "", "Android.App.Application/IActivityLifecycleCallbacksInvoker")]
		public interface IActivityLifecycleCallbacks : IJavaObject
		{
			void OnActivityCreated (Activity activity, Bundle savedInstanceState);
			void OnActivityStarted (Activity activity);
			void OnActivityResumed (Activity activity);
			void OnActivityPaused (Activity activity);
			void OnActivityStopped (Activity activity);
			void OnActivitySaveInstanceState (Activity activity, Bundle outState);
			void OnActivityDestroyed (Activity activity);
		}
	}
}
