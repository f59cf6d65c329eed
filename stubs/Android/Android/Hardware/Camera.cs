// Stands in for Android.Hardware.Camera of Mono.Android (the old camera API): the phone's one camera, on its back,
// mounted at 90° as a phone's is. What it sees is a setting of the phone's surroundings (Scene: an image file, else an
// empty grey scene). While its preview runs it fills a queued callback buffer with an NV21 frame of the scene for the
// non-marshaling preview callback (FastAndroidCamera), on the looper of the thread that opened it; a picture taken is
// a JPEG of the scene.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using ApxLabs.FastAndroidCamera;

namespace Android.Hardware
{
	[Register ("android/hardware/Camera", DoNotGenerateAcw = true)]
	public class Camera : Java.Lang.Object
	{
		/// <summary>
		/// What is in front of the phone's back camera: an image file, seen upright and fitted into the view (null: an
		/// empty grey scene).
		/// </summary>
		public static string Scene;

		Parameters parameters = new Parameters ();
		readonly Handler handler = new Handler (Looper.MyLooper () ?? Looper.MainLooper);
		readonly Queue<IntPtr> callbackBuffers = new Queue<IntPtr> ();
		readonly Action nextFrame;
		bool previewing;
		string frameScene;
		byte [] frame;

		Camera ()
		{
			nextFrame = NextFrame;
		}

		public static int NumberOfCameras => 1;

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
			if (cameraId < 0 || cameraId >= NumberOfCameras)
				throw new Java.Lang.RuntimeException ("Unknown camera ID");
			cameraInfo.Facing = CameraInfo.CameraFacingBack;
			cameraInfo.Orientation = 90;
		}

		public Parameters GetParameters () => parameters;
		public void SetParameters (Parameters @params) => parameters = @params;
		public void SetDisplayOrientation (int degrees) { }
		public void SetPreviewDisplay (ISurfaceHolder holder) { }

		public void StartPreview ()
		{
			if (previewing)
				return;
			previewing = true;
			handler.PostDelayed (nextFrame, FrameMillis);
		}

		public void StopPreview ()
		{
			previewing = false;
			handler.RemoveCallbacks (nextFrame);
		}

		public void Release ()
		{
			StopPreview ();
			NonMarshalingPreviewCallback = null;
			while (callbackBuffers.Count > 0)
				JNIEnv.DeleteLocalRef (callbackBuffers.Dequeue ());
		}

		public void AutoFocus (IAutoFocusCallback cb) => cb?.OnAutoFocus (false, this);
		public void CancelAutoFocus () { }

		/// <summary>As Android's: needs a running preview, which stops; the JPEG comes on the camera's looper.</summary>
		public void TakePicture (IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
		{
			if (!previewing)
				throw new Java.Lang.RuntimeException ("takePicture failed");
			StopPreview ();
			var size = parameters.PictureSize;
			handler.Post (() => {
				shutter?.OnShutter ();
				raw?.OnPictureTaken (null, this);
				using (var stream = new MemoryStream ()) {
					SensorImage (size.Width, size.Height).Compress (Bitmap.CompressFormat.Jpeg, 90, stream);
					jpeg?.OnPictureTaken (stream.ToArray (), this);
				}
			});
		}

		public void AddCallbackBuffer (byte [] callbackBuffer) { }
		public void SetPreviewCallbackWithBuffer (IPreviewCallback cb) { }

		internal INonMarshalingPreviewCallback NonMarshalingPreviewCallback { get; set; }

		/// <summary>Queues a Java byte array (its handle) for a preview frame.</summary>
		internal void AddCallbackBuffer (IntPtr callbackBuffer) => callbackBuffers.Enqueue (callbackBuffer);

		long FrameMillis => 1000000L / (parameters.PreviewFpsRange? [1] ?? 30000);

		/// <summary>One preview frame: a queued buffer filled with the scene goes to the callback (none queued: dropped).</summary>
		void NextFrame ()
		{
			if (!previewing)
				return;
			var size = parameters.PreviewSize;
			if (frame == null || frameScene != Scene || frame.Length != size.Width * size.Height * 3 / 2) {
				frameScene = Scene;
				frame = Nv21 (SensorImage (size.Width, size.Height));
			}
			if (NonMarshalingPreviewCallback != null && callbackBuffers.Count > 0) {
				var buffer = callbackBuffers.Dequeue ();
				if (JNIEnv.GetArray<byte> (buffer) is byte [] bytes && bytes.Length >= frame.Length) {
					Array.Copy (frame, bytes, frame.Length);
					NonMarshalingPreviewCallback.OnPreviewFrame (buffer, this);
				}
			}
			if (previewing)
				handler.PostDelayed (nextFrame, FrameMillis);
		}

		/// <summary>
		/// The scene as the sensor sees it, width × height: mounted at 90°, its rows run down the upright view, which
		/// shows the picture fitted in on grey.
		/// </summary>
		static Bitmap SensorImage (int width, int height)
		{
			var picture = Scene != null ? BitmapFactory.DecodeFile (Scene) : null;
			double scale = picture == null ? 1 : Math.Min ((double) height / picture.Width, (double) width / picture.Height);
			double left = picture == null ? 0 : (height - picture.Width * scale) / 2, top = picture == null ? 0 : (width - picture.Height * scale) / 2;
			var image = Bitmap.CreateBitmap (width, height, Bitmap.Config.Argb8888);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) {
					// the upright view's point (height - 1 - y, x)
					int px = (int) Math.Floor ((height - 1 - y - left) / scale), py = (int) Math.Floor ((x - top) / scale);
					bool inside = picture != null && px >= 0 && py >= 0 && px < picture.Width && py < picture.Height;
					image.SetPixel (x, y, inside ? picture.GetPixel (px, py) : Color.Argb (255, 128, 128, 128));
				}
			return image;
		}

		/// <summary>NV21: the Y plane, then V and U interleaved for each 2×2 block.</summary>
		static byte [] Nv21 (Bitmap image)
		{
			int width = image.Width, height = image.Height;
			var nv21 = new byte [width * height * 3 / 2];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) {
					int p = image.GetPixel (x, y), r = (p >> 16) & 0xff, g = (p >> 8) & 0xff, b = p & 0xff;
					nv21 [y * width + x] = (byte) Math.Clamp (0.299 * r + 0.587 * g + 0.114 * b, 0, 255);
					if (x % 2 == 0 && y % 2 == 0) {
						int vu = width * height + y / 2 * width + x;
						nv21 [vu] = (byte) Math.Clamp (128 + 0.5 * r - 0.419 * g - 0.081 * b, 0, 255);
						nv21 [vu + 1] = (byte) Math.Clamp (128 - 0.169 * r - 0.331 * g + 0.5 * b, 0, 255);
					}
				}
			return nv21;
		}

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
			public IList<Size> SupportedPreviewSizes { get; } = new List<Size> { new Size (1280, 720), new Size (640, 480) };
			public IList<Size> SupportedPictureSizes { get; } = new List<Size> { new Size (1600, 1200), new Size (1280, 720) };
			public IList<int []> SupportedPreviewFpsRange { get; } = new List<int []> { new [] { 15000, 30000 }, new [] { 30000, 30000 } };
			public Size PreviewSize { get; private set; } = new Size (640, 480);
			public Size PictureSize { get; private set; } = new Size (1600, 1200);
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
