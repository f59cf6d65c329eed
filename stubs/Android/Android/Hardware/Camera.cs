// Stands in for Android.Hardware.Camera of Mono.Android (the old camera API). This machine has no camera: there is
// none to count, and opening one fails as Android's does when it cannot connect to the camera service.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Android.Hardware
{
	[Register ("android/hardware/Camera", DoNotGenerateAcw = true)]
	public class Camera : Java.Lang.Object
	{
		Parameters parameters = new Parameters ();

		Camera ()
		{
		}

		public static int NumberOfCameras => 0;

		// As Android's Camera.open(): the first back-facing camera, null when the device has none.
		public static Camera Open () => NumberOfCameras > 0 ? Open (0) : null;

		public static Camera Open (int cameraId)
		{
			if (cameraId < 0 || cameraId >= NumberOfCameras)
				throw new Java.Lang.RuntimeException ("Fail to connect to camera service");
			return new Camera ();
		}

		public static void GetCameraInfo (int cameraId, CameraInfo cameraInfo)
		{
			throw new Java.Lang.RuntimeException ("Unknown camera ID");
		}

		public Parameters GetParameters () => parameters;
		public void SetParameters (Parameters @params) => parameters = @params;
		public void SetDisplayOrientation (int degrees) { }
		public void SetPreviewDisplay (ISurfaceHolder holder) { }
		public void StartPreview () { }
		public void StopPreview () { }
		public void Release () { }
		public void AutoFocus (IAutoFocusCallback cb) => cb?.OnAutoFocus (false, this);
		public void CancelAutoFocus () { }
		public void TakePicture (IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg) { }
		public void AddCallbackBuffer (byte [] callbackBuffer) { }
		public void SetPreviewCallbackWithBuffer (IPreviewCallback cb) { }

		[Register ("android/hardware/Camera$Parameters", DoNotGenerateAcw = true)]
		public class Parameters : Java.Lang.Object
		{
			public const string FocusModeAuto = "auto";
			public const string FocusModeContinuousPicture = "continuous-picture";
			public const string FocusModeContinuousVideo = "continuous-video";
			public const string FlashModeOff = "off";
			public const string FlashModeOn = "on";
			public const string FlashModeTorch = "torch";
			public const string FlashModeAuto = "auto";

			internal Parameters ()
			{
			}

			public string FocusMode { get; set; } = FocusModeAuto;
			public string FlashMode { get; set; }
			public IList<string> SupportedFocusModes { get; } = new List<string> { FocusModeAuto };
			public IList<string> SupportedFlashModes { get; } = null;
			public IList<Size> SupportedPreviewSizes { get; } = new List<Size> ();
			public IList<Size> SupportedPictureSizes { get; } = new List<Size> ();
			public IList<int []> SupportedPreviewFpsRange { get; } = new List<int []> ();
			public Size PreviewSize { get; private set; }
			public Size PictureSize { get; private set; }
			public ImageFormatType PreviewFormat { get; set; } = ImageFormatType.Nv21;
			public int MaxNumFocusAreas => 0;
			public IList<Area> FocusAreas { get; set; }
			public bool IsZoomSupported => false;
			public int Zoom { get; set; }
			public IList<Java.Lang.Integer> ZoomRatios { get; } = new List<Java.Lang.Integer> { new Java.Lang.Integer (100) };
			public int [] PreviewFpsRange { get; private set; }

			public void SetPreviewSize (int width, int height) => PreviewSize = new Size (width, height);
			public void SetPictureSize (int width, int height) => PictureSize = new Size (width, height);
			public void SetPreviewFpsRange (int min, int max) => PreviewFpsRange = new [] { min, max };
		}

		[Register ("android/hardware/Camera$Size", DoNotGenerateAcw = true)]
		public class Size : Java.Lang.Object
		{
			public Size (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		[Register ("android/hardware/Camera$Area", DoNotGenerateAcw = true)]
		public class Area : Java.Lang.Object
		{
			public Area (Rect rect, int weight)
			{
				Rect = rect;
				Weight = weight;
			}

			public Rect Rect { get; set; }
			public int Weight { get; set; }
		}

		[Register ("android/hardware/Camera$CameraInfo", DoNotGenerateAcw = true)]
		public class CameraInfo : Java.Lang.Object
		{
			public const int CameraFacingBack = 0;
			public const int CameraFacingFront = 1;

			public int Facing { get; set; }
			public int Orientation { get; set; }
		}

		[Register ("android/hardware/Camera$AutoFocusCallback", "", "Android.Hardware.Camera/IAutoFocusCallbackInvoker")]
		public interface IAutoFocusCallback : IJavaObject
		{
			void OnAutoFocus (bool success, Camera camera);
		}

		[Register ("android/hardware/Camera$PictureCallback", "", "Android.Hardware.Camera/IPictureCallbackInvoker")]
		public interface IPictureCallback : IJavaObject
		{
			void OnPictureTaken (byte [] data, Camera camera);
		}

		[Register ("android/hardware/Camera$ShutterCallback", "", "Android.Hardware.Camera/IShutterCallbackInvoker")]
		public interface IShutterCallback : IJavaObject
		{
			void OnShutter ();
		}

		[Register ("android/hardware/Camera$PreviewCallback", "", "Android.Hardware.Camera/IPreviewCallbackInvoker")]
		public interface IPreviewCallback : IJavaObject
		{
			void OnPreviewFrame (byte [] data, Camera camera);
		}
	}
}
