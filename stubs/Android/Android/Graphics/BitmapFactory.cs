// Stands in for Android.Graphics.BitmapFactory of Mono.Android: decodes PNG, JPEG, BMP, GIF, ... (StbImageSharp).
using System;
using System.IO;
using Android.Content.Res;
using Android.Runtime;
using StbImageSharp;

namespace Android.Graphics
{
	[Register ("android/graphics/BitmapFactory", DoNotGenerateAcw = true)]
	public class BitmapFactory : Java.Lang.Object
	{
		public static Bitmap DecodeByteArray (byte [] data, int offset, int length) => DecodeByteArray (data, offset, length, null);

		public static Bitmap DecodeByteArray (byte [] data, int offset, int length, Options opts)
		{
			using (var stream = new MemoryStream (data, offset, length))
				return DecodeStream (stream, null, opts);
		}

		public static Bitmap DecodeFile (string pathName) => DecodeFile (pathName, null);

		public static Bitmap DecodeFile (string pathName, Options opts)
		{
			if (!System.IO.File.Exists (pathName))
				return null;
			using (var stream = System.IO.File.OpenRead (pathName))
				return DecodeStream (stream, null, opts);
		}

		public static Bitmap DecodeStream (Stream stream) => DecodeStream (stream, null, null);

		/// <summary>
		/// The image in the stream, or null when it is no image. With InJustDecodeBounds only the size is read into
		/// the options; InSampleSize (a power of two) shrinks the result.
		/// </summary>
		public static Bitmap DecodeStream (Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null)
				return null;
			var bytes = new MemoryStream ();
			stream.CopyTo (bytes);
			var data = bytes.ToArray ();
			if (opts != null && opts.InJustDecodeBounds) {
				var info = ImageInfo.FromStream (new MemoryStream (data));
				if (info == null)
					return null;
				opts.OutWidth = info.Value.Width;
				opts.OutHeight = info.Value.Height;
				return null;
			}
			ImageResult image;
			try {
				image = ImageResult.FromMemory (data, ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return null;
			}
			var pixels = new int [image.Width * image.Height];
			for (int i = 0; i < pixels.Length; i++)
				pixels [i] = (image.Data [i * 4 + 3] << 24) | (image.Data [i * 4] << 16) | (image.Data [i * 4 + 1] << 8) | image.Data [i * 4 + 2];
			var bitmap = new Bitmap (image.Width, image.Height, Bitmap.Config.Argb8888, pixels);
			if (opts != null) {
				opts.OutWidth = image.Width;
				opts.OutHeight = image.Height;
				if (opts.InSampleSize > 1)
					bitmap = Bitmap.CreateScaledBitmap (bitmap, Math.Max (1, image.Width / opts.InSampleSize), Math.Max (1, image.Height / opts.InSampleSize), false);
			}
			return bitmap;
		}

		/// <summary>No drawables are packaged on this machine: there is no image to decode for a resource id.</summary>
		public static Bitmap DecodeResource (Resources res, int id) => null;

		[Register ("android/graphics/BitmapFactory$Options", DoNotGenerateAcw = true)]
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds;
			public int InSampleSize;
			public bool InMutable;
			public bool InPremultiplied = true;
			public Bitmap.Config InPreferredConfig = Bitmap.Config.Argb8888;
			public int OutWidth;
			public int OutHeight;
			public string OutMimeType;
		}
	}
}
