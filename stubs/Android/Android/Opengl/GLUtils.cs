// Stands in for Android.Opengl.GLUtils of Mono.Android: uploads bitmaps to the current GL context. The GL context a
// GLSurfaceView makes current here (OpenTK stand-in) holds no pixels, so nothing is uploaded.
using Android.Graphics;
using Android.Runtime;

namespace Android.Opengl
{
	[Register ("android/opengl/GLUtils", DoNotGenerateAcw = true)]
	public sealed class GLUtils : Java.Lang.Object
	{
		public static void TexImage2D (int target, int level, Bitmap bitmap, int border)
		{
		}

		public static void TexSubImage2D (int target, int level, int xoffset, int yoffset, Bitmap bitmap)
		{
		}
	}
}
