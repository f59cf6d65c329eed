// Stands in for Android.Graphics.ImageFormatType of Mono.Android.
namespace Android.Graphics
{
	public enum ImageFormatType
	{
		Unknown = 0,
		Rgb565 = 4,
		Nv16 = 16,
		Yuy2 = 20,
		Nv21 = 17,
		Jpeg = 256,
		Yuv420888 = 35,
		Yv12 = 842094169,
	}
}
