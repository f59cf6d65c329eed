// Stands in for Android.Content.PM.PackageManager of Mono.Android: the app's own package (named by its manifest) and this device's features
// (a phone with a back camera, Android.Hardware.Camera; no flash or other sensors on this machine).
using System;
using Android.Runtime;

namespace Android.Content.PM
{
	[Register ("android/content/pm/PackageManager", DoNotGenerateAcw = true)]
	public class PackageManager : Java.Lang.Object
	{
		public const string FeatureCamera = "android.hardware.camera";
		public const string FeatureCameraAny = "android.hardware.camera.any";
		public const string FeatureCameraFlash = "android.hardware.camera.flash";
		public const string FeatureCameraAr = "android.hardware.camera.ar";

		internal static readonly PackageManager Instance = new PackageManager ();

		PackageManager ()
		{
		}

		public bool HasSystemFeature (string name) => name == FeatureCamera || name == FeatureCameraAny;

		/// <summary>
		/// The app's package name, which Android takes from the app's manifest: here the AndroidManifest.xml that
		/// the app ships beside the program.
		/// </summary>
		internal static string AppPackageName => s_appPackageName.Value;

		static readonly Lazy<string> s_appPackageName = new Lazy<string> (() => {
			var path = System.IO.Path.Combine (AppContext.BaseDirectory, "AndroidManifest.xml");
			if (!System.IO.File.Exists (path))
				throw new InvalidOperationException ("The app's AndroidManifest.xml is not beside the program: " + path);
			return System.Xml.Linq.XDocument.Load (path).Root?.Attribute ("package")?.Value
				?? throw new InvalidOperationException ("The app's manifest names no package: " + path);
		});

		/// <summary>The app's package: its version is the one its manifest gives (versionName, versionCode).</summary>
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			if (packageName != ContextWrapper.DefaultPackageName)
				throw new NameNotFoundException (packageName);
			return new PackageInfo (packageName, Xamarin.Essentials.AppInfo.VersionString, long.Parse (Xamarin.Essentials.AppInfo.BuildString));
		}

		public PackageInfo GetPackageInfo (string packageName, int flags) => GetPackageInfo (packageName, (PackageInfoFlags) flags);

		[Register ("android/content/pm/PackageManager$NameNotFoundException", DoNotGenerateAcw = true)]
		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException (string name)
				: base (name)
			{
			}
		}
	}
}
