// Stands in for ZXing.BarcodeReader of ZXing.Net's Android build (the netstandard build served has only the generic
// reader): reads barcodes from an Android bitmap, through its ARGB pixels.
using System;
using Android.Graphics;

namespace ZXing
{
	public class BarcodeReader : BarcodeReader<Bitmap>
	{
		public BarcodeReader ()
			: base (bitmap => new RGBLuminanceSource (ToBgra (bitmap), bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32))
		{
		}

		static byte [] ToBgra (Bitmap bitmap)
		{
			var bytes = new byte [bitmap.Width * bitmap.Height * 4];
			for (int y = 0, i = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++, i += 4) {
					var p = bitmap.GetPixel (x, y);
					bytes [i] = (byte) p;
					bytes [i + 1] = (byte) (p >> 8);
					bytes [i + 2] = (byte) (p >> 16);
					bytes [i + 3] = (byte) (p >> 24);
				}
			return bytes;
		}
	}
}
