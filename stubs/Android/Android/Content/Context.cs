// Stands in for Android.Content.Context of Mono.Android: the app's environment on this machine.
using System;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/Context", DoNotGenerateAcw = true)]
	public abstract partial class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string WindowService = "window";
		public const string LocationService = "location";
		public const string SensorService = "sensor";
		public const string CameraService = "camera";
		public const string NotificationService = "notification";
		public const string ClipboardService = "clipboard";
		public const string VibratorService = "vibrator";
		public const string DownloadService = "download";
		public const string WifiService = "wifi";
		public const string AlarmService = "alarm";
		public const string TelephonyService = "phone";
		public const string LayoutInflaterService = "layout_inflater";

		protected Context ()
		{
		}

		protected Context (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public abstract Context ApplicationContext { get; }

		public abstract string PackageName { get; }

		public abstract ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode);

		public abstract Android.Content.Res.Resources Resources { get; }

		/// <summary>
		/// Each read makes a new theme, whereas Android returns the context's single theme.
		/// </summary>
		public virtual Android.Content.Res.Resources.Theme Theme => Resources.NewTheme ();

		public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;

		public virtual ContentResolver ContentResolver => ContentResolver.Instance;

		public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;

		public abstract Java.Lang.Object GetSystemService (string name);

		public abstract void StartActivity (Intent intent);

		public virtual Java.IO.File FilesDir => Dir ("files");

		public virtual Java.IO.File CacheDir => Dir ("cache");

		/// <summary>
		/// A non-null type names a subfolder that this stub does not create; Android creates it
		/// before returning.
		/// </summary>
		public virtual Java.IO.File GetExternalFilesDir (string type) => type == null ? Dir ("external") : new Java.IO.File (Dir ("external"), type);

		static Java.IO.File Dir (string name)
		{
			var dir = System.IO.Path.Combine (ContextWrapper.DataDir, name);
			System.IO.Directory.CreateDirectory (dir);
			return new Java.IO.File (dir);
		}
	}
}
