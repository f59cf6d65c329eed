// Stands in for AndroidX.Core.Content.FileProvider (Xamarin.AndroidX.Core): a uri other apps can open for a file.
// With no other apps here, the uri is the file's own file: uri, which the ContentResolver of this stand-in opens.
using Android.Content;
using Android.Runtime;

namespace AndroidX.Core.Content
{
	[Register ("androidx/core/content/FileProvider", DoNotGenerateAcw = true)]
	public class FileProvider : Java.Lang.Object
	{
		public static Android.Net.Uri GetUriForFile (Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile (file);
	}
}
