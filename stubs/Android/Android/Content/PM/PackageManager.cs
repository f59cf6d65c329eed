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
