/*
 * Copies local files into the public Downloads folder under their own file names. A first pass
 * turns each destination into a content URI through FileProvider, with the package name plus
 * ".provider" as the authority. A second pass opens each URI through the content resolver and
 * copies the source file with the same index into it.
 */
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Net;
using Android.OS;
using AndroidX.Core.Content;
using Field.DependencyServices;
using Java.IO;

[assembly: Xamarin.Forms.Dependency(typeof(Field.Droid.DependencyServices.StorageUtilities_Droid))]
namespace Field.Droid.DependencyServices
{
    public class StorageUtilities_Droid : IStorageUtilities
    {
        public async void SaveToDownloadsFolder(List<string> filesToSave)
        {
            var contentResolver = Application.Context.ContentResolver;

            var uris = new List<Uri>();
            var downloadsDir = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads);

            var applicationDetails = Application.Context.PackageName + ".provider";
            foreach (string file in filesToSave)
            {
                // Only the file name is kept, so a source at /data/x/report.pdf becomes
                // Downloads/report.pdf.
                var javaFile = new Java.IO.File(downloadsDir, Path.GetFileName(file));
                uris.Add(FileProvider.GetUriForFile(Application.Context, applicationDetails, javaFile));
            }

            for (int i=0;i<filesToSave.Count;i++)
            {
                using (var writeStream = contentResolver?.OpenOutputStream(uris[i]))
                {
                    var inputStream = new System.IO.FileStream(filesToSave[i], FileMode.Open, FileAccess.Read);
                    await inputStream.CopyToAsync(writeStream);
                }
            }
        }
    }
}
