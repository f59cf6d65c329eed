// Stands in for ApxLabs.FastAndroidCamera's Camera extensions (FastAndroidCamera): preview frames into shared buffers
// (the Java arrays the camera fills, named by their handles).
using Android.Hardware;

namespace ApxLabs.FastAndroidCamera
{
	public static class CameraExtensions
	{
		public static void SetNonMarshalingPreviewCallback (this Camera camera, INonMarshalingPreviewCallback callback) => camera.NonMarshalingPreviewCallback = callback;

		public static void AddCallbackBuffer (this Camera camera, FastJavaByteArray callbackBuffer) => camera.AddCallbackBuffer (callbackBuffer.Handle);
	}
}
