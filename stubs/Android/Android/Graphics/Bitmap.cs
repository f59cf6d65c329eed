// Stands in for Android.Graphics.Bitmap of Mono.Android: an image held as ARGB pixels in memory; Compress writes it
// as PNG or JPEG (StbImageWriteSharp).
using System;
using System.IO;
using Android.Runtime;
using Java.Nio;
using StbImageWriteSharp;

namespace Android.Graphics
{
	[Register ("android/graphics/Bitmap", DoNotGenerateAcw = true)]
	public sealed partial class Bitmap : Java.Lang.Object
	{
		readonly int [] pixels;

		internal Bitmap (int width, int height, Config config, int [] pixels = null)
		{
			Width = width;
			Height = height;
			BitmapConfig = config;
			this.pixels = pixels ?? new int [width * height];
		}

		public int Width { get; }
		public int Height { get; }
		public Config BitmapConfig { get; }
		public bool IsRecycled { get; private set; }
		/// <summary>
		/// Both sizes count four bytes a pixel whatever the config, where Android counts two for
		/// Rgb565 and Argb4444 and one for Alpha8.
		/// </summary>
		public int ByteCount => Width * Height * 4;
		public int RowBytes => Width * 4;
		/// <summary>
		/// Only Argb8888 has alpha here, while Android's Alpha8 and Argb4444 bitmaps have it too.
		/// </summary>
		public bool HasAlpha => BitmapConfig == Config.Argb8888;

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException ("width and height must be > 0");
			return new Bitmap (width, height, config);
		}

		public static Bitmap CreateBitmap (Android.Util.DisplayMetrics display, int width, int height, Config config) => CreateBitmap (width, height, config);

		public static Bitmap CreateBitmap (Bitmap source) => new Bitmap (source.Width, source.Height, source.BitmapConfig, (int []) source.pixels.Clone ());

		public static Bitmap CreateBitmap (Bitmap source, int x, int y, int width, int height)
		{
			var result = new Bitmap (width, height, source.BitmapConfig);
			// Nothing checks bounds, so a rectangle past the right edge reads on into the next
			// row, where Android throws IllegalArgumentException.
			for (int row = 0; row < height; row++)
				Array.Copy (source.pixels, (y + row) * source.Width + x, result.pixels, row * width, width);
			return result;
		}

		public static Bitmap CreateBitmap (Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var cropped = CreateBitmap (source, x, y, width, height);
			return m == null ? cropped : m.Apply (cropped);
		}

		/// <summary>Scales by nearest neighbour.</summary>
		public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var result = new Bitmap (dstWidth, dstHeight, src.BitmapConfig);
			for (int y = 0; y < dstHeight; y++) {
				var sy = Math.Min (src.Height - 1, y * src.Height / dstHeight);
				for (int x = 0; x < dstWidth; x++)
					result.pixels [y * dstWidth + x] = src.pixels [sy * src.Width + Math.Min (src.Width - 1, x * src.Width / dstWidth)];
			}
			return result;
		}

		public int GetPixel (int x, int y) => pixels [y * Width + x];

		public void SetPixel (int x, int y, int color) => pixels [y * Width + x] = color;

		internal int [] Pixels => pixels;

		public void EraseColor (int color)
		{
			for (int i = 0; i < pixels.Length; i++)
				pixels [i] = color;
		}

		/// <summary>Copies the pixels into the buffer as RGBA bytes, as an ARGB_8888 bitmap holds them.</summary>
		public void CopyPixelsToBuffer (Java.Nio.Buffer dst)
		{
			var bytes = new byte [ByteCount];
			for (int i = 0; i < pixels.Length; i++) {
				var p = pixels [i];
				bytes [i * 4] = (byte) (p >> 16);
				bytes [i * 4 + 1] = (byte) (p >> 8);
				bytes [i * 4 + 2] = (byte) p;
				bytes [i * 4 + 3] = (byte) (p >> 24);
			}
			((ByteBuffer) dst).Put (bytes);
		}

		public void CopyPixelsFromBuffer (Java.Nio.Buffer src)
		{
			var bytes = new byte [ByteCount];
			((ByteBuffer) src).Get (bytes);
			for (int i = 0; i < pixels.Length; i++)
				pixels [i] = (bytes [i * 4 + 3] << 24) | (bytes [i * 4] << 16) | (bytes [i * 4 + 1] << 8) | bytes [i * 4 + 2];
		}

		internal byte [] ToRgba ()
		{
			var bytes = new byte [ByteCount];
			for (int i = 0; i < pixels.Length; i++) {
				var p = pixels [i];
				bytes [i * 4] = (byte) (p >> 16);
				bytes [i * 4 + 1] = (byte) (p >> 8);
				bytes [i * 4 + 2] = (byte) p;
				bytes [i * 4 + 3] = (byte) (p >> 24);
			}
			return bytes;
		}

		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			var writer = new ImageWriter ();
			var rgba = ToRgba ();
			// Webp gives false here, where Android writes WEBP.
			if (format == CompressFormat.Png)
				writer.WritePng (rgba, Width, Height, ColorComponents.RedGreenBlueAlpha, stream);
			else if (format == CompressFormat.Jpeg)
				writer.WriteJpg (rgba, Width, Height, ColorComponents.RedGreenBlueAlpha, stream, quality);
			else
				return false;
			return true;
		}

		public System.Threading.Tasks.Task<bool> CompressAsync (CompressFormat format, int quality, Stream stream) => System.Threading.Tasks.Task.Run (() => Compress (format, quality, stream));

		/// <summary>
		/// This only sets the flag and the pixels stay readable, where Android's GetPixel throws
		/// IllegalStateException on a recycled bitmap.
		/// </summary>
		public void Recycle () => IsRecycled = true;

		public enum Config
		{
			Alpha8 = 1,
			Rgb565 = 3,
			Argb4444 = 4,
			Argb8888 = 5,
		}

		public enum CompressFormat
		{
			Jpeg = 0,
			Png = 1,
			Webp = 2,
		}
	}
}
