// Stands in for Android.Content.ContentResolver of Mono.Android: opens content by uri (file: uris and paths on this
// machine) and holds the device settings of this stand-in.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ContentResolver", DoNotGenerateAcw = true)]
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver ();

		ContentResolver ()
		{
		}

		static string PathOf (Android.Net.Uri uri)
		{
			if (uri == null)
				throw new ArgumentNullException (nameof (uri));
			if (uri.Scheme == null || uri.Scheme == "file")
				return uri.Path;
			throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
		}

		public Stream OpenInputStream (Android.Net.Uri uri)
		{
			var path = PathOf (uri);
			if (!System.IO.File.Exists (path))
				throw new Java.IO.FileNotFoundException (path);
			return System.IO.File.OpenRead (path);
		}

		public Stream OpenOutputStream (Android.Net.Uri uri)
		{
			var path = PathOf (uri);
			Directory.CreateDirectory (System.IO.Path.GetDirectoryName (path));
			return System.IO.File.Create (path);
		}

		public string GetType (Android.Net.Uri url)
		{
			var ext = System.IO.Path.GetExtension (url?.Path ?? "").TrimStart ('.');
			return ext.Length == 0 ? null : Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension (ext);
		}

		/// <summary>The settings of this device: android_id is made once per installation and kept in the data folder.</summary>
		internal string GetSetting (string name)
		{
			if (name == Android.Provider.Settings.Secure.AndroidId) {
				var path = System.IO.Path.Combine (ContextWrapper.DataDir, "android_id");
				lock (this) {
					if (!System.IO.File.Exists (path))
						System.IO.File.WriteAllText (path, Guid.NewGuid ().ToString ("N").Substring (0, 16));
					return System.IO.File.ReadAllText (path).Trim ();
				}
			}
			if (name == Android.Provider.Settings.Global.AnimatorDurationScale)
				return "1";
			return null;
		}
	}
}
