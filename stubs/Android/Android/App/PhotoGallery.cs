// Part of the Mono.Android stand-in: the plain gallery and camera of this machine, which answer an activity started
// for a result. A pick of images (GET_CONTENT or PICK of image/*) is answered with a new small JPEG in the shared
// Pictures folder, handed back as a file: uri as Android hands back a picked file; a photo capture writes one to the
// uri the caller gives (MediaStore.ExtraOutput).
using System;
using System.Threading;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
	static class PhotoGallery
	{
		static int s_taken;

		/// <summary>The result data of the photo the intent asks for, or null when it asks for no photo.</summary>
		public static Intent Answer (Intent intent)
		{
			if ((intent.Action == Intent.ActionGetContent || intent.Action == Intent.ActionPick) && intent.Type?.StartsWith ("image/") == true) {
				var dir = new Java.IO.File (Android.OS.Environment.ExternalStorageDirectory, Android.OS.Environment.DirectoryPictures);
				var uri = Android.Net.Uri.FromFile (new Java.IO.File (dir, "IMG_" + DateTime.Now.ToString ("yyyyMMdd_HHmmss_fff") + ".jpg"));
				return Write (uri) ? new Intent { Data = uri } : null;
			}
			if (intent.Action == Android.Provider.MediaStore.ActionImageCapture && intent.GetParcelableExtra (Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output)
				return Write (output) ? new Intent () : null;
			return null;
		}

		/// <summary>A 64×48 photo of a colour that differs from the one before.</summary>
		static bool Write (Android.Net.Uri uri)
		{
			var n = Interlocked.Increment (ref s_taken);
			var bitmap = Bitmap.CreateBitmap (64, 48, Bitmap.Config.Argb8888);
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					bitmap.SetPixel (x, y, Color.Argb (255, (n * 70 + x * 2) % 256, (n * 40 + y * 3) % 256, (n * 110) % 256));
			using (var stream = ContentResolver.Instance.OpenOutputStream (uri))
				return bitmap.Compress (Bitmap.CompressFormat.Jpeg, 90, stream);
		}
	}
}
