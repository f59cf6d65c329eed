// Stands in for Android.Hardware.Camera2.CameraManager of Mono.Android: this machine has no camera to list.
using Android.Runtime;

namespace Android.Hardware.Camera2
{
	[Register ("android/hardware/camera2/CameraManager", DoNotGenerateAcw = true)]
	public sealed class CameraManager : Java.Lang.Object
	{
		internal CameraManager ()
		{
		}

		public string [] GetCameraIdList () => new string [0];

		public CameraCharacteristics GetCameraCharacteristics (string cameraId) => throw new Java.Lang.IllegalArgumentException ("No such camera: " + cameraId);
	}
}
