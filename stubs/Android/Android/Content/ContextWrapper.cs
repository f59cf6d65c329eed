// Stands in for Android.Content.ContextWrapper of Mono.Android: a context that hands on to a base context, or, with
// none, answers for this machine itself (app data under the user's local application data folder).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ContextWrapper", DoNotGenerateAcw = true)]
	public partial class ContextWrapper : Context
	{
		internal static string DefaultPackageName => Xamarin.Essentials.AppInfo.PackageName;

		static readonly Dictionary<string, ISharedPreferences> s_preferences = new Dictionary<string, ISharedPreferences> ();

		Context baseContext;

		public ContextWrapper (Context @base)
		{
			baseContext = @base;
		}

		protected ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context BaseContext => baseContext;

		protected virtual void AttachBaseContext (Context @base)
		{
			baseContext = @base;
		}

		public override Context ApplicationContext => baseContext?.ApplicationContext ?? Android.App.Application.Context;

		public override string PackageName => baseContext?.PackageName ?? DefaultPackageName;

		public override Android.Content.Res.Resources Resources => baseContext?.Resources ?? Android.Content.Res.Resources.System;

		/// <summary>
		/// The system service of that name: one instance of each for the process; null for a service this machine
		/// does not have.
		/// </summary>
		public override Java.Lang.Object GetSystemService (string name)
		{
			if (baseContext != null)
				return baseContext.GetSystemService (name);
			if (name == LayoutInflaterService)
				return Android.Views.LayoutInflater.From (this);
			lock (s_services) {
				if (!s_services.TryGetValue (name, out var service)) {
					service = CreateService (name);
					s_services [name] = service;
				}
				return service;
			}
		}

		static readonly Dictionary<string, Java.Lang.Object> s_services = new Dictionary<string, Java.Lang.Object> ();

		static Java.Lang.Object CreateService (string name)
		{
			switch (name) {
			case WindowService: return new Android.Views.WindowManagerImpl ();
			case InputMethodService: return new Android.Views.InputMethods.InputMethodManager ();
			case ConnectivityService: return new Android.Net.ConnectivityManager ();
			case WifiService: return new Android.Net.Wifi.WifiManager ();
			case NotificationService: return new Android.App.NotificationManager ();
			case AlarmService: return new Android.App.AlarmManager ();
			case ActivityService: return new Android.App.ActivityManager ();
			case TelephonyService: return new Android.Telephony.TelephonyManager ();
			case LocationService: return new Android.Locations.LocationManager ();
			case ClipboardService: return new ClipboardManager ();
			case CameraService: return new Android.Hardware.Camera2.CameraManager ();
			default: return null;
			}
		}

		/// <summary>
		/// Starts the activity the intent names: an explicit intent's activity, or the app's activity whose intent
		/// filter takes an implicit one (as Android resolves it). A single-task activity that runs already gets the
		/// intent as a new one (paused, OnNewIntent, resumed); otherwise one is made and created on the main thread.
		/// An implicit intent that no activity of the app takes (a viewer, a share, the settings) has no app to go to
		/// on this machine and is written to the output.
		/// </summary>
		public override void StartActivity (Intent intent)
		{
			if (baseContext != null) {
				baseContext.StartActivity (intent);
				return;
			}
			var type = intent.ComponentType ?? IntentResolver.FindActivity (intent);
			if (type != null && typeof (Android.App.Activity).IsAssignableFrom (type)) {
				Android.App.Activity running;
				lock (Android.App.Activity.Running)
					running = Android.App.Activity.Running.Find (a => a.GetType () == type && !a.IsFinishing);
				if (running != null && IntentResolver.IsSingleTask (type)) {
					new Android.OS.Handler (Android.OS.Looper.MainLooper).Post (() => {
						if (running.IsResumed)
							running.PerformPause ();
						running.PerformNewIntent (intent);
						running.PerformResume ();
					});
					return;
				}
				var activity = (Android.App.Activity) Activator.CreateInstance (type);
				activity.Intent = intent;
				new Android.OS.Handler (Android.OS.Looper.MainLooper).Post (() => {
					activity.PerformCreate (null);
					activity.PerformStart ();
					activity.PerformResume ();
				});
				return;
			}
			Console.WriteLine ($"Start activity: {intent.Action} {intent.DataString}");
		}

		/// <summary>One preferences file per name under the app's data folder, kept for the process.</summary>
		public override ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			if (baseContext != null)
				return baseContext.GetSharedPreferences (name, mode);
			var path = System.IO.Path.Combine (DataDir, "shared_prefs", name + ".txt");
			lock (s_preferences) {
				if (!s_preferences.TryGetValue (path, out var preferences)) {
					preferences = new SharedPreferences (path);
					s_preferences [path] = preferences;
				}
				return preferences;
			}
		}

		/// <summary>The app's data folder on this machine.</summary>
		internal static string DataDir {
			get {
				var root = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);
				if (string.IsNullOrEmpty (root))
					root = System.IO.Path.GetTempPath ();
				var dir = System.IO.Path.Combine (root, DefaultPackageName);
				System.IO.Directory.CreateDirectory (dir);
				return dir;
			}
		}
	}
}
