// Stands in for FastJavaByteArrayYUVLuminanceSource (ZXing.Net.Mobile's Android camera support): the luminance of a
// camera preview frame in NV21 (its first width x height bytes are the Y plane), cropped to a rectangle.
using System;
using ZXing;

namespace ApxLabs.FastAndroidCamera
{
	public class FastJavaByteArrayYUVLuminanceSource : BaseLuminanceSource
	{
		public FastJavaByteArrayYUVLuminanceSource (FastJavaByteArray yuv, int dataWidth, int dataHeight, int left, int top, int width, int height)
			: base (width, height)
		{
			if (left + width > dataWidth || top + height > dataHeight)
				throw new ArgumentException ("Crop rectangle does not fit within image data.");
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					luminances [y * width + x] = yuv [(top + y) * dataWidth + left + x];
		}

		protected FastJavaByteArrayYUVLuminanceSource (byte [] luminanceArray, int width, int height)
			: base (luminanceArray, width, height)
		{
		}

		protected override LuminanceSource CreateLuminanceSource (byte [] newLuminances, int width, int height) => new FastJavaByteArrayYUVLuminanceSource (newLuminances, width, height);
	}
}
