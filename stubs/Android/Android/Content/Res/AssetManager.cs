// Stands in for Android.Content.Res.AssetManager of Mono.Android: the app's assets, read from the Assets folder
// beside the program on this machine.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Content.Res
{
	[Register ("android/content/res/AssetManager", DoNotGenerateAcw = true)]
	public sealed class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager ();

		AssetManager ()
		{
		}

		static string Root => System.IO.Path.Combine (AppContext.BaseDirectory, "Assets");

		public Stream Open (string fileName)
		{
			var path = System.IO.Path.Combine (Root, fileName);
			if (!System.IO.File.Exists (path))
				throw new Java.IO.FileNotFoundException (fileName);
			return System.IO.File.OpenRead (path);
		}

		public string [] List (string path)
		{
			var dir = System.IO.Path.Combine (Root, path);
			if (!Directory.Exists (dir))
				return Array.Empty<string> ();
			return Array.ConvertAll (Directory.GetFileSystemEntries (dir), System.IO.Path.GetFileName);
		}
	}
}
