// Stands in for Android.App.Activity of Mono.Android: an activity whose lifecycle the host (see Instrumentation)
// drives; it tells the registered lifecycle callbacks as Android does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Activity", DoNotGenerateAcw = true)]
	public partial class Activity : Android.Views.ContextThemeWrapper
	{
		internal static readonly List<Application.IActivityLifecycleCallbacks> LifecycleCallbacks = new List<Application.IActivityLifecycleCallbacks> ();

		Intent intent;

		public Activity ()
		{
		}

		protected Activity (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Intent Intent {
			get => intent ?? (intent = new Intent (Intent.ActionMain));
			set => intent = value;
		}

		public virtual string Title { get; set; }

		public bool IsFinishing { get; private set; }

		public bool IsDestroyed { get; private set; }

		public virtual Application Application => (Application) Android.App.Application.Context;

		static void Tell (Action<Application.IActivityLifecycleCallbacks> call)
		{
			Application.IActivityLifecycleCallbacks [] callbacks;
			lock (LifecycleCallbacks)
				callbacks = LifecycleCallbacks.ToArray ();
			foreach (var callback in callbacks)
				call (callback);
		}

		// The activities created and not yet destroyed, for the system to hand an intent to a running one.
		internal static readonly List<Activity> Running = new List<Activity> ();

		internal bool IsResumed { get; private set; }

		// What the system calls (see Instrumentation), as Android's performCreate and the like.
		internal void PerformCreate (Bundle icicle)
		{
			lock (Running)
				Running.Add (this);
			OnCreate (icicle);
		}

		internal void PerformStart () => OnStart ();

		internal void PerformResume ()
		{
			IsResumed = true;
			OnResume ();
		}

		internal void PerformPause ()
		{
			IsResumed = false;
			OnPause ();
		}

		internal void PerformStop () => OnStop ();

		internal void PerformDestroy ()
		{
			lock (Running)
				Running.Remove (this);
			OnDestroy ();
		}

		internal void PerformNewIntent (Intent intent) => OnNewIntent (intent);

		protected virtual void OnCreate (Bundle savedInstanceState) => Tell (c => c.OnActivityCreated (this, savedInstanceState));
		protected virtual void OnStart () => Tell (c => c.OnActivityStarted (this));
		protected virtual void OnResume () => Tell (c => c.OnActivityResumed (this));
		protected virtual void OnPause () => Tell (c => c.OnActivityPaused (this));
		protected virtual void OnStop () => Tell (c => c.OnActivityStopped (this));

		protected virtual void OnDestroy ()
		{
			IsDestroyed = true;
			Tell (c => c.OnActivityDestroyed (this));
		}

		protected virtual void OnNewIntent (Intent intent)
		{
		}

		protected virtual void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void OnRequestPermissionsResult (int requestCode, string [] permissions, [GeneratedEnum] Permission [] grantResults)
		{
		}

		public virtual void OnTrimMemory ([GeneratedEnum] TrimMemory level)
		{
		}

		public virtual bool OnKeyDown ([GeneratedEnum] Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
		{
			if (keyCode == Android.Views.Keycode.Back) {
				OnBackPressed ();
				return true;
			}
			return false;
		}

		public virtual bool OnKeyUp ([GeneratedEnum] Android.Views.Keycode keyCode, Android.Views.KeyEvent e) => false;

		public virtual void OnBackPressed ()
		{
			Finish ();
		}

		public virtual void Finish ()
		{
			IsFinishing = true;
		}

		public Android.Views.LayoutInflater LayoutInflater => Android.Views.LayoutInflater.From (this);

		Android.Views.Window window;

		public virtual Android.Views.Window Window => window ?? (window = new Android.Views.Window (this));

		public virtual Android.Views.IWindowManager WindowManager => (Android.Views.IWindowManager) GetSystemService (WindowService);

		public Result ResultCode { get; private set; } = Result.Canceled;

		public Intent ResultData { get; private set; }

		public void SetResult (Result resultCode) => SetResult (resultCode, null);

		public void SetResult (Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		/// <summary>
		/// Starts the activity for a result. A photo pick or capture is answered by this machine's gallery (PhotoGallery),
		/// another document pick by the document picker (DocumentsContract.PickedDocument); any other implicit intent has
		/// no app to answer it on this machine: the result comes back cancelled.
		/// </summary>
		public virtual void StartActivityForResult (Intent intent, int requestCode)
		{
			if (intent.ComponentType != null) {
				StartActivity (intent);
				return;
			}
			Console.WriteLine ($"Start activity for result {requestCode}: {intent.Action} {intent.DataString}");
			var picked = PhotoGallery.Answer (intent) ?? Android.Provider.DocumentsContract.Answer (intent);
			new Handler (Looper.MainLooper).Post (() => OnActivityResult (requestCode, picked != null ? Result.Ok : Result.Canceled, picked));
		}

		/// <summary>This machine has no runtime permissions to refuse: every permission is granted.</summary>
		public virtual Permission CheckSelfPermission (string permission) => Permission.Granted;

		public bool ShouldShowRequestPermissionRationale (string permission) => false;

		public void RequestPermissions (string [] permissions, int requestCode)
		{
			var results = new Permission [permissions.Length];
			for (int i = 0; i < results.Length; i++)
				results [i] = CheckSelfPermission (permissions [i]);
			new Handler (Looper.MainLooper).Post (() => OnRequestPermissionsResult (requestCode, permissions, results));
		}

		public virtual Android.Views.View CurrentFocus => null;

		/// <summary>Sends the broadcast; no app of this machine listens for system broadcasts, it is written to the output.</summary>
		public virtual void SendBroadcast (Intent intent) => Console.WriteLine ($"Broadcast: {intent.Action} {intent.DataString}");

		public void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action ();
			else
				new Handler (Looper.MainLooper).Post (action);
		}
	}
}
