// Stands in for Android.OS.Environment of Mono.Android: the shared storage, a folder under the app's data folder.
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Environment", DoNotGenerateAcw = true)]
	public class Environment : Java.Lang.Object
	{
		public static readonly string DirectoryDownloads = "Download";
		public static readonly string DirectoryPictures = "Pictures";
		public static readonly string DirectoryDcim = "DCIM";
		public static readonly string DirectoryDocuments = "Documents";
		public static readonly string DirectoryMovies = "Movies";
		public static readonly string MediaMounted = "mounted";

		public static Java.IO.File ExternalStorageDirectory {
			get {
				var dir = System.IO.Path.Combine (Android.Content.ContextWrapper.DataDir, "storage");
				// Reading this property creates the folder, which Android's does not do.
				System.IO.Directory.CreateDirectory (dir);
				return new Java.IO.File (dir);
			}
		}

		public static string ExternalStorageState => MediaMounted;

		public static Java.IO.File GetExternalStoragePublicDirectory (string type) => new Java.IO.File (ExternalStorageDirectory, type);
	}
}
