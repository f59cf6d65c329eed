// Stands in for Android.Graphics.ImageFormat of Mono.Android.
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/ImageFormat", DoNotGenerateAcw = true)]
	public class ImageFormat : Java.Lang.Object
	{
		/// <summary>Bits per pixel of the format (-1 when it has no fixed size per pixel), as Android gives them.</summary>
		public static int GetBitsPerPixel (ImageFormatType format)
		{
			switch (format) {
			case ImageFormatType.Rgb565:
			case ImageFormatType.Nv16:
			case ImageFormatType.Yuy2:
				return 16;
			case ImageFormatType.Nv21:
			case ImageFormatType.Yv12:
			case ImageFormatType.Yuv420888:
				return 12;
			default:
				return -1;
			}
		}
	}
}
