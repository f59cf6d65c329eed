// Stands in for ApxLabs.FastAndroidCamera's Camera extensions (FastAndroidCamera): preview frames into shared buffers.
using Android.Hardware;

namespace ApxLabs.FastAndroidCamera
{
	public static class CameraExtensions
	{
		public static void SetNonMarshalingPreviewCallback (this Camera camera, INonMarshalingPreviewCallback callback)
		{
		}

		public static void AddCallbackBuffer (this Camera camera, FastJavaByteArray callbackBuffer)
		{
		}
	}
}
