// Stands in for Android.Content.PM.PackageInfo of Mono.Android.
using System;
using Android.Runtime;

namespace Android.Content.PM
{
	[Register ("android/content/pm/PackageInfo", DoNotGenerateAcw = true)]
	public class PackageInfo : Java.Lang.Object
	{
		internal PackageInfo (string packageName, string versionName, long versionCode)
		{
			PackageName = packageName;
			VersionName = versionName;
			LongVersionCode = versionCode;
		}

		/// <summary>
		/// Read-only here and set only by the constructor; Mono.Android's PackageInfo properties
		/// also have setters.
		/// </summary>
		public string PackageName { get; }
		public string VersionName { get; }
		public long LongVersionCode { get; }

		[Obsolete ("deprecated")]
		public int VersionCode => (int) LongVersionCode;
	}
}
