// Stands in for Android.Provider.DocumentsContract of Mono.Android: the documents the system's picker offers. On this
// machine the file the user picks is a setting (PickedDocument); a GET_CONTENT or OPEN_DOCUMENT of anything but images
// (the gallery answers those) is answered with it as a file: uri, and with nothing (cancelled) when none is set.
using Android.Content;
using Android.Runtime;

namespace Android.Provider
{
	[Register ("android/provider/DocumentsContract", DoNotGenerateAcw = true)]
	public sealed class DocumentsContract : Java.Lang.Object
	{
		/// <summary>
		/// The file the user picks in the document picker: its path (null: the user cancels the picker).
		/// </summary>
		public static string PickedDocument;

		DocumentsContract ()
		{
		}

		/// <summary>The result data of the document pick the intent asks for, or null when it asks for none or none is picked.</summary>
		internal static Intent Answer (Intent intent)
		{
			if ((intent.Action != Intent.ActionGetContent && intent.Action != Intent.ActionOpenDocument) || PickedDocument == null)
				return null;
			return new Intent { Data = Android.Net.Uri.FromFile (new Java.IO.File (PickedDocument)) };
		}
	}
}
