/*
 * Shows the system file picker for any openable content. It copies the picked item into a local
 * file through Utils.TryCopyFileFromUri and hands that local path to the caller; if the copy
 * fails, a localized alert is shown and the handler is not called.
 */
using System;
using Android.Content;
using Android.Net;
using Common.DependencyServices;
using Common.Droid.Controls;
using Common.Droid.Utilities;
using Common.Utilities;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.Document_Android))]
namespace Common.Droid.DependencyServices
{
    internal class Document_Android : IDocument
    {
        public void ShowDocumentPicker(Action<string> handler)
        {
            Intent intent = new Intent(Intent.ActionPick);
            intent.SetType("*/*");
            intent.SetAction(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            var activity = (ExtentedFormsAppCompatActivity)Xamarin.Forms.Forms.Context;
            // The callback runs when the picker returns; a null result intent, as on cancel, does
            // nothing and the handler is never called.
            activity.StartActivity(intent, (requestCode, resultCode, intent) =>
            {
                if (intent != null)
                {
                    Android.Net.Uri uri = null;
                    var clipData = intent.ClipData;
                    string fileUri;
                    // Data is preferred; ClipData is only a fallback, and then only its first item
                    // is used.
                    if (intent.Data != null)
                    {
                        uri = intent.Data;
                    }
                    else if (clipData != null)
                    {
                        var item = clipData.GetItemAt(0);
                        uri = item.Uri;
                    }

                    // The copy result decides the outcome: on success the handler gets the local
                    // file path, not the content URI.
                    if (Utils.TryCopyFileFromUri(uri, out fileUri))
                    {
                        handler.Invoke(fileUri);
                    }
                    else
                    {
                        AppUtils.DisplayAlert(L.T("The selected file could not be downloaded."));
                    }
                }
            });
        }
    }
}
