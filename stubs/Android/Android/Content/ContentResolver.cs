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

		/// <summary>
		/// Adds a media item: a new file in the shared storage (the row's relative path, else Pictures or Movies, and
		/// its display name), whose file: uri is given back to write the item to.
		/// </summary>
		public Android.Net.Uri Insert (Android.Net.Uri url, ContentValues values)
		{
			if (url?.Scheme != "content" || url.Host != Android.Provider.MediaStore.Authority)
				throw new Java.Lang.IllegalArgumentException ("Unknown URL " + url);
			var video = url.Path.Contains ("/video/");
			var folder = values.GetAsString (Android.Provider.MediaStore.MediaColumns.RelativePath)
				?? (video ? Android.OS.Environment.DirectoryMovies : Android.OS.Environment.DirectoryPictures);
			var name = values.GetAsString (Android.Provider.MediaStore.MediaColumns.DisplayName)
				?? values.GetAsString (Android.Provider.MediaStore.MediaColumns.Title)
				?? Guid.NewGuid ().ToString ("N");
			var dir = System.IO.Path.Combine (Android.OS.Environment.ExternalStorageDirectory.Path, folder);
			Directory.CreateDirectory (dir);
			var path = System.IO.Path.Combine (dir, name);
			System.IO.File.Create (path).Dispose ();
			return Android.Net.Uri.FromFile (new Java.IO.File (path));
		}

		/// <summary>
		/// The rows of a content uri. A file on this machine has one row; its "orientation" column is the degrees of
		/// its EXIF orientation (as the media store keeps them).
		/// </summary>
		public Android.Database.ICursor Query (Android.Net.Uri uri, string [] projection, string selection, string [] selectionArgs, string sortOrder)
		{
			string path;
			try {
				path = PathOf (uri);
			} catch (Java.IO.FileNotFoundException) {
				return null;
			}
			if (!System.IO.File.Exists (path))
				return null;
			projection = projection ?? new [] { Android.Provider.MediaStore.MediaColumns.DisplayName };
			var row = new object [projection.Length];
			for (int i = 0; i < projection.Length; i++) {
				switch (projection [i]) {
				case "orientation":
					row [i] = OrientationDegrees (path);
					break;
				case Android.Provider.MediaStore.MediaColumns.DisplayName:
					row [i] = System.IO.Path.GetFileName (path);
					break;
				case Android.Provider.MediaStore.MediaColumns.Data:
					row [i] = path;
					break;
				}
			}
			var cursor = new Android.Database.MatrixCursor (projection);
			cursor.AddRow (row);
			return cursor;
		}

		static int OrientationDegrees (string path)
		{
			try {
				switch ((Android.Media.Orientation) new Android.Media.ExifInterface (path).GetAttributeInt (Android.Media.ExifInterface.TagOrientation, 1)) {
				case Android.Media.Orientation.Rotate90: return 90;
				case Android.Media.Orientation.Rotate180: return 180;
				case Android.Media.Orientation.Rotate270: return 270;
				default: return 0;
				}
			} catch (IOException) {
				return 0;
			}
		}

		/// <summary>Deletes the file a content uri names; the number of rows (files) deleted.</summary>
		public int Delete (Android.Net.Uri url, string where, string [] selectionArgs)
		{
			string path;
			try {
				path = PathOf (url);
			} catch (Java.IO.FileNotFoundException) {
				return 0;
			}
			if (!System.IO.File.Exists (path))
				return 0;
			System.IO.File.Delete (path);
			return 1;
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
