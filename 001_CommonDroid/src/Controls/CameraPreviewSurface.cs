/*
 * Shows a live hardware-camera preview that either takes square photos or feeds raw NV21 frames to
 * a QR scanner, depending on the constructor flag. Init opens the camera. OnMeasure picks the
 * preview and picture sizes, and SurfaceChanged applies them and starts the preview, so
 * measurement has to happen before the surface change for photo mode. Taps and pinches go through
 * two gesture listeners back into OnFocus and OnZoom. Captured photos are decoded, cropped and
 * rotated on a background task, and the result is reported through PhotoSaved, where null means
 * cancelled. In scanner mode, CameraEventsListener hands each preview buffer to PreviewFrameReady
 * and then re-queues it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApxLabs.FastAndroidCamera;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Common.Droid.Utilities;
using Common.Models;
using Common.Utilities;
using Math = System.Math;

namespace Common.Droid.Controls
{
    public class CameraPreviewSurface : SurfaceView, ISurfaceHolderCallback, Camera.IPictureCallback, Camera.IAutoFocusCallback
    {
        private const int CAMERA_ID = 0;
        private static string TAG = "CameraPreview";

        /// <summary>
        /// Null before Start succeeds and after Stop. Most members dereference it inside try
        /// blocks, so calls made while it is null end in the catch handlers.
        /// </summary>
        public Camera Camera;

        /// <summary>
        /// Supported zoom ratios in hundredths (100 = 1.0x). The camera's Zoom parameter is an
        /// index into this list.
        /// </summary>
        private List<int> CameraZoomRatios = new();
        private IList<Camera.Size> SupportedPreviewSizes;
        private IList<Camera.Size> SupportedPictureSizes;
        private Camera.Size OptimalPreviewSize;
        private Camera.Size OptimalPictureSize;
        private int FocusAreaSize;
        /// <summary>
        /// Unsnapped zoom, kept between pinch events so that small scale steps add up even when the
        /// snapped ratio does not change yet.
        /// </summary>
        private float CurrentZoomFactor = 1f;
        private float MinZoomFactor = 1f;
        private float MaxZoomFactor = 1f;
        /// <summary>
        /// Set while a capture is in flight. Cleared in OnPictureTaken or when TakePicture throws.
        /// </summary>
        private bool IsCameraBusy;

        /// <summary>
        /// Set in SurfaceChanged from GetCameraAngle and read by CalculateTapArea to rotate tap
        /// coordinates into sensor space.
        /// </summary>
        public int LastCameraDisplayOrientationDegree;

        /// <summary>
        /// Raised with the saved photo, or with null when a capture is rejected or fails, so
        /// subscribers must handle null.
        /// </summary>
        public event EventHandler<PhotoFile> PhotoSaved;

        private CameraEventsListener FrameListener;

        /// <summary>
        /// Raised synchronously from the preview callback. The frame buffer is re-queued to the
        /// camera right after the handlers return, so handlers must not keep it.
        /// </summary>
        public event EventHandler<FastJavaByteArray> PreviewFrameReady;

        public event EventHandler<float> ZoomChanged;

        private ScaleGestureDetector ZoomGestureDetector;

        private GestureDetector TapGestureDetector;

        private bool IsQRScanner;

        private ImageQuality ImageQuality;

        /// <summary>
        /// IsQRScanner and ImageQuality are assigned before Init because Init reads IsQRScanner to
        /// decide whether to create the frame listener. The layout-inflation constructors leave
        /// both at their defaults, which means photo mode.
        /// </summary>
        public CameraPreviewSurface(Context context, bool isQRScanner, ImageQuality imageQuality) : base(context)
        {
            IsQRScanner = isQRScanner;
            ImageQuality = imageQuality;
            Init();
        }

        public CameraPreviewSurface(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public CameraPreviewSurface(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        private void Init()
        {
            if (IsQRScanner)
            {
                FrameListener = new CameraEventsListener(this);
            }

            Holder.AddCallback(this);

            // Side length in pixels of the square focus area placed around a tap.
            FocusAreaSize = Resources.GetDimensionPixelSize(Resource.Dimension.camera_focus_area_size);

            //This is required to make the control part of the camera preview window
            SetZOrderMediaOverlay(true);

            // Opens the camera during construction. SurfaceCreated only reopens it if Stop has
            // released it since.
            Start();
        }

        public void Start()
        {
            try
            {
                // Any failure from here on is reported, and the camera and gesture detectors may
                // stay unset. OnTouchEvent null-checks the detectors for that reason.
                Camera = Camera.Open(CAMERA_ID);
                Camera.Parameters parameters = Camera.GetParameters();
                SupportedPreviewSizes = parameters.SupportedPreviewSizes;
                SupportedPictureSizes = parameters.SupportedPictureSizes;

                if (parameters.IsZoomSupported)
                {
                    // Example: ratios [100, 150, 200, 400] give MinZoomFactor 1.0 and
                    // MaxZoomFactor 4.0. This uses the first and last entries, so the list is
                    // expected to be ascending.
                    CameraZoomRatios = parameters.ZoomRatios.Select(x => (int)x).ToList();
                    MinZoomFactor = CameraZoomRatios.First() / 100f;
                    MaxZoomFactor = CameraZoomRatios.Last() / 100f;
                }

                ZoomGestureDetector = new ScaleGestureDetector(Context, new CameraZoomGestureListener(this));
                TapGestureDetector = new GestureDetector(Context, new CameraGestureListener(this));
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
            }
        }

        /// <summary>
        /// Called from SurfaceDestroyed. Does nothing if the camera was never opened or is already
        /// released.
        /// </summary>
        public void Stop()
        {
            if (Camera != null)
            {
                Camera.StopPreview();
                Camera.Release();
                Camera = null;

                // On Android 11 and newer, the view's SurfaceControl is reparented to null in a
                // transaction after releasing the camera.
                if (Common.DependencyServices.DependencyServiceFactory.AppUtils.IsAndroid11OrNewer() && SurfaceControl != null)
                {
                    var t = new SurfaceControl.Transaction().Reparent(SurfaceControl, null);
                    t.Apply();
                }
            }
        }

        public void OnPreviewFrameReady(FastJavaByteArray e)
        {
            PreviewFrameReady?.Invoke(this, e);
        }

        /// <summary>
        /// Always returns true so the view keeps receiving the rest of each gesture. Both detectors
        /// see every event.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            TapGestureDetector?.OnTouchEvent(e);
            ZoomGestureDetector?.OnTouchEvent(e);
            return true;
        }

        public void OnZoom(float scaleFactor)
        {
            try
            {
                Camera.Parameters parameters = Camera.GetParameters();
                if (!parameters.IsZoomSupported)
                    return;

                // Example: current 1.0, pinch scale 1.5, range 1.0–4.0 gives desired 1.5 and ratio
                // 150.
                var desiredZoomFactor = Math.Max(Math.Min(CurrentZoomFactor * scaleFactor, MaxZoomFactor), MinZoomFactor);
                int desiredZoomRatio = (int)(desiredZoomFactor * 100f);
                // Snaps to the nearest supported ratio. On a tie, the later list entry wins,
                // because the comparison is strict.
                int closestZoomRatio = CameraZoomRatios.Aggregate((x, y) => Math.Abs(x - desiredZoomRatio) < Math.Abs(y - desiredZoomRatio) ? x : y);
                int zoomIndex = CameraZoomRatios.IndexOf(closestZoomRatio);
                // The unsnapped value is stored, while ZoomChanged below reports the snapped ratio
                // as a factor (150 becomes 1.5).
                CurrentZoomFactor = desiredZoomFactor;
                parameters.Zoom = zoomIndex;
                Camera.SetParameters(parameters);
                ZoomChanged?.Invoke(this, (closestZoomRatio / 100f));
            }
            catch (Exception e)
            {
                Android.Util.Log.Debug(CameraPreviewSurface.TAG, "Error camera zoom: " + e.Message);
            }
        }

        /// <summary>
        /// Runs on a confirmed single tap. It switches to auto focus with one area around the tap,
        /// then OnAutoFocus restores continuous focus once that focus pass reports back.
        /// </summary>
        public void OnFocus(MotionEvent e)
        {
            try
            {
                Camera.Parameters parameters = Camera.GetParameters();

                if (parameters.SupportedFocusModes.Contains(Camera.Parameters.FocusModeAuto))
                    parameters.FocusMode = Camera.Parameters.FocusModeAuto;

                if (parameters.MaxNumFocusAreas > 0)
                {
                    Rect area = CalculateTapArea(e.GetX(), e.GetY(), 1);
                    List<Camera.Area> areas = new List<Camera.Area>();
                    // Weight 1000 is the top of the camera API's area weight range, and it is the
                    // only area set.
                    areas.Add(new Camera.Area(area, 1000));
                    parameters.FocusAreas = areas;
                }

                // Any pending focus pass is cancelled before the new parameters are applied. The
                // preview is restarted before AutoFocus, with this object as the callback.
                Camera.CancelAutoFocus();
                Camera.SetParameters(parameters);
                Camera.StartPreview();
                Camera.AutoFocus(this);
            }
            catch (Exception exc)
            {
                Android.Util.Log.Debug(CameraPreviewSurface.TAG, "Error camera onfocus: " + exc.Message);
            }
        }

        /// <summary>
        /// Called when the tap-triggered focus pass finishes, whether or not it succeeded. It
        /// returns the camera to continuous-picture focus and drops the tap area, so focus tracking
        /// resumes. If the mode is already continuous, nothing changes.
        /// </summary>
        public void OnAutoFocus(bool success, Camera camera)
        {
            try
            {
                if (camera.GetParameters().FocusMode != Camera.Parameters.FocusModeContinuousPicture)
                {
                    Camera.Parameters parameters = camera.GetParameters();
                    if (parameters.SupportedFocusModes.Contains(Camera.Parameters.FocusModeContinuousPicture))
                        parameters.FocusMode = Camera.Parameters.FocusModeContinuousPicture;
                    if (parameters.MaxNumFocusAreas > 0)
                    {
                        parameters.FocusAreas = null;
                    }
                    camera.SetParameters(parameters);
                    camera.StartPreview();
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Debug(CameraPreviewSurface.TAG, "Error camera OnAutoFocus: " + e.Message);
            }
        }

        /// <summary>
        /// Builds a square of FocusAreaSize × coefficient pixels centred on the tap and kept inside
        /// the view, then maps it into the camera's focus coordinate space.
        /// </summary>
        private Rect CalculateTapArea(float x, float y, float coefficient)
        {
            int areaSize = (int)(FocusAreaSize * coefficient);
            // If the view is narrower than the area, max is below min. clamp checks max first, so
            // left then becomes negative.
            int left = clamp((int)x - areaSize / 2, 0, Width - areaSize);
            int top = clamp((int)y - areaSize / 2, 0, Height - areaSize);

            RectF rectF = new RectF(left, top, left + areaSize, top + areaSize);

            // Camera focus areas use a -1000..1000 space in sensor orientation, so the
            // camera-to-view transform is built and inverted to map the view rectangle into it.
            Matrix matrix = new Matrix();
            matrix.PostRotate(LastCameraDisplayOrientationDegree);
            matrix.PostScale(Width / 2000f, Height / 2000f);
            matrix.PostTranslate(Width / 2f, Height / 2f);
            Matrix viewToCamera = new Matrix();
            // Example: 1000×2000 view, orientation 0, area 100 at the centre: view rect 450..550 ×
            // 950..1050 maps to -100..100 × -50..50.
            matrix.Invert(viewToCamera);
            viewToCamera.MapRect(rectF);

            return new Rect((int)Math.Round(rectF.Left), (int)Math.Round(rectF.Top),
                    (int)Math.Round(rectF.Right), (int)Math.Round(rectF.Bottom));
        }

        private int clamp(int x, int min, int max)
        {
            if (x > max)
                return max;
            if (x < min)
                return min;
            return x;
        }

        /// <summary>
        /// Toggles between off and one lit mode. Torch keeps the light on during preview for
        /// scanning, while flash-on fires at capture for photos.
        /// </summary>
        public void ToggleFlash()
        {
            try
            {
                string flashModeAvailable = IsQRScanner ? Camera.Parameters.FlashModeTorch : Camera.Parameters.FlashModeOn;

                Camera.Parameters parameters = Camera?.GetParameters();
                if (parameters?.SupportedFlashModes?.Contains(flashModeAvailable) == true)
                {
                    // Any current mode other than off, including auto, switches to off. Nothing
                    // changes if the lit mode is unsupported or the camera is null.
                    parameters.FlashMode = parameters.FlashMode == Camera.Parameters.FlashModeOff ? flashModeAvailable : Camera.Parameters.FlashModeOff;
                    Camera.SetParameters(parameters);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reopens the camera only after Stop has released it, for example when the surface is
        /// recreated after SurfaceDestroyed.
        /// </summary>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            if (Camera == null)
            {
                Start();
            }
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            Stop();
        }

        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int w, int h)
        {
            // w and h in unused here intentionally, it is only needed for calculations. actual w and h are assigned in OnMessure

            // If your preview can change or rotate, take care of those events here.
            // Make sure to stop the preview before resizing or reformatting it.
            Android.Util.Log.Error(CameraPreviewSurface.TAG, "surfaceChanged => " + "w=" + w + ", h=" + h);

            if (Holder.Surface == null)
            {
                // preview surface does not exist
                return;
            }

            // stop preview before making changes
            try
            {
                // The preview must be stopped before its size or format changes.
                Camera.StopPreview();
            }
            catch (Exception)
            {
                // ignore: tried to stop a non-existent preview
            }

            // set preview size and make any resize, rotate or
            // reformatting changes here
            try
            {
                // Now that the size is known, set up the camera parameters and begin
                // the preview.
                Camera.Parameters parameters = Camera.GetParameters();

                // NV21 is the format scanner frames and the buffer size below are computed for.
                parameters.PreviewFormat = ImageFormatType.Nv21;

                if (IsQRScanner)
                {
                    //Get supported fps range for Oreo Mi8
                    int[] maxFpsRange = parameters.SupportedPreviewFpsRange.FirstOrDefault();
                    // Values are frames per second × 1000. Starting from the first listed range,
                    // it moves to any range whose minimum is not higher and whose maximum is
                    // higher. Example: [15000, 20000] then [7000, 30000] selects the second.
                    if (maxFpsRange != null)
                    {
                        foreach (var range in parameters.SupportedPreviewFpsRange)
                        {
                            if (range[0] <= maxFpsRange[0] && range[1] > maxFpsRange[1])
                            {
                                //higher range
                                maxFpsRange = range;
                            }
                        }
                        //HTC U11 lifebravo             TV      20000   30000
                        //Huawei Nexus                          15000   30000
                        //Huawei Nexus 6P               Headset 30000   30000
                        //Huawei Nexus 6P               Phone   5000    30000
                        //Nokia 6                       TV      30000   30000
                        //Nokia 6                       Phone   30000   30000
                        parameters.SetPreviewFpsRange(maxFpsRange[0], maxFpsRange[1]);

                    }
                }

                // Photo mode keeps continuous-picture focus, and OnAutoFocus returns to it after a
                // tap focus.
                if (parameters.SupportedFocusModes.Contains(Camera.Parameters.FocusModeContinuousPicture))
                    parameters.FocusMode = Camera.Parameters.FocusModeContinuousPicture;

                if (!IsQRScanner)
                {
                    // Relies on OnMeasure having set both optimal sizes. Otherwise the dereference
                    // throws and the catch logs it, so the preview does not start.
                    parameters.SetPreviewSize(OptimalPreviewSize.Width, OptimalPreviewSize.Height);
                    parameters.SetPictureSize(OptimalPictureSize.Width, OptimalPictureSize.Height);
                }

                // Stored for CalculateTapArea so tap areas rotate the same way the preview does.
                LastCameraDisplayOrientationDegree = GetCameraAngle();
                Camera.SetDisplayOrientation(LastCameraDisplayOrientationDegree);
                // Parameters are applied before the preview display is attached and before
                // StartPreview.
                Camera.SetParameters(parameters);
                Camera.SetPreviewDisplay(Holder);

                // Set PreviewCallback for preview image data: setPreviewCallbackWithBuffer(), only applicable for QR code capturing
                if (IsQRScanner)
                {
                    // Configure byte array for camera setPreviewCallbackWithBuffer method, based on preview image size, bit per pixels and our byte per bits constant
                    var previewSize = parameters.PreviewSize;
                    var bitsPerPixel = ImageFormat.GetBitsPerPixel(parameters.PreviewFormat);
                    var bytesPerBits = 8;
                    // Example: 1920×1080 at 12 bits per pixel for NV21 gives 1920 × 1080 × 12 / 8
                    // = 3,110,400 bytes per buffer.
                    var bufferSize = previewSize.Width * previewSize.Height * bitsPerPixel / bytesPerBits;

                    // Five buffers are queued so frames can arrive while others are still being
                    // handled. The listener re-adds each buffer after use.
                    for (uint i = 0; i < 5; i++)
                    {
                        using var buffer = new FastJavaByteArray(bufferSize);
                        Camera.AddCallbackBuffer(buffer);
                    }
                }

                Camera.StartPreview();

                if (IsQRScanner)
                {
                    // The frame callback is attached only after the preview has started.
                    Camera.SetNonMarshalingPreviewCallback(FrameListener);
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Debug(CameraPreviewSurface.TAG, "Error starting camera preview: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the clockwise rotation that makes the preview match the screen: sensor
        /// orientation minus device rotation, kept in 0..359. Example: sensor 90, device 270 gives
        /// (90 − 270 + 360) % 360 = 180.
        /// </summary>
        private int GetCameraAngle()
        {
            var degrees = Utils.GetDeviceOrientation() switch
            {
                SurfaceOrientation.Rotation0 => 0,
                SurfaceOrientation.Rotation90 => 90,
                SurfaceOrientation.Rotation180 => 180,
                SurfaceOrientation.Rotation270 => 270,
                _ => 0
            };

            var info = new Android.Hardware.Camera.CameraInfo();
            Android.Hardware.Camera.GetCameraInfo(CAMERA_ID, info);
            degrees = (info.Orientation - degrees + 360) % 360;

            return degrees;
        }

        /// <summary>
        /// Sizes the view to the preview's aspect ratio and caches OptimalPreviewSize and
        /// OptimalPictureSize for SurfaceChanged. Until the camera has reported its sizes, it just
        /// takes the requested size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // We purposely disregard child measurements because act as a
            // wrapper to a SurfaceView that centers the camera preview instead
            // of stretching it.
            int reqWidth = ResolveSize(SuggestedMinimumWidth, widthMeasureSpec);
            int reqHeight = ResolveSize(SuggestedMinimumHeight, heightMeasureSpec);

            if (SupportedPreviewSizes != null)
            {
                OptimalPreviewSize = GetOptimalPreviewSize(reqWidth, reqHeight);
            }

            if (SupportedPictureSizes != null)
            {
                OptimalPictureSize = GetOptimalPictureSize(reqWidth, reqHeight);
            }

            //Noting to draw yet
            if (OptimalPreviewSize == null)
            {
                SetMeasuredDimension(reqWidth, reqHeight);
            }
            else
            {
                int previewWidth = OptimalPreviewSize.Width;
                int previewHeight = OptimalPreviewSize.Height;

                // Preview sizes are landscape, so in portrait the preview's height lies along the
                // view's width.
                bool isPortraitMode = reqWidth < reqHeight;

                int width, height;

                if (IsQRScanner)
                {
                    //Calculate the scaling factors to stretch the preview to cover the whole screen
                    float scaledWidth = (isPortraitMode) ? (float)reqWidth / previewHeight : (float)reqWidth / previewWidth;
                    // Example: portrait 1080×2160 with a 1920×1080 preview gives scaledWidth 1.0,
                    // scaledHeight 1.125 and scaleFactor 1.125.
                    float scaledHeight = (isPortraitMode) ? (float)reqHeight / previewWidth : (float)reqHeight / previewHeight;

                    // Use the bigger scaling factor to make sure the whole screen gets fully covered while preserving the aspect ratio
                    float scaleFactor = Math.Max(scaledWidth, scaledHeight);

                    // Continuing the example: ScaleX 1.125 and ScaleY 1.0. The view keeps the
                    // requested size but is stretched to cover the screen, and the overflow is
                    // cropped.
                    ScaleX = 1.0f / scaledWidth * scaleFactor;
                    ScaleY = 1.0f / scaledHeight * scaleFactor;

                    width = reqWidth;
                    height = reqHeight;
                }
                else
                {
                    // Set preview size, scale it based on previewSizeRatio (aspect ratio of preview)
                    float previewSizeRatio = (float)previewWidth / previewHeight;
                    if (isPortraitMode)
                    {
                        width = reqWidth;
                        // Example: a 1280×960 preview (ratio 1.333) at width 1080 gives height
                        // 1440.
                        height = (int)(previewSizeRatio * reqWidth);
                    }
                    else
                    {
                        height = reqHeight;
                        width = (int)(previewSizeRatio * reqHeight);
                    }
                }


                SetMeasuredDimension(width, height);
            }
        }

        /// <summary>
        /// Requires both sides of the preview to be at least the view's shorter side. Among those,
        /// it picks the size whose width/height ratio is closest to the target. If none qualify, it
        /// falls back to the widest supported size.
        /// </summary>
        private Camera.Size GetOptimalPreviewSize(int reqWidth, int reqHeight)
        {
            int sideLength = Math.Min(reqWidth, reqHeight);

            var aspectRatio = 1f;
            // Photo mode targets 1:1 because photos are cropped square. The scanner targets the
            // screen's own ratio so the cover scaling in OnMeasure distorts less.
            if (IsQRScanner)
            {
                aspectRatio = (float)Math.Max(reqWidth, reqHeight) / (float)Math.Min(reqWidth, reqHeight);
            }

            //Get the biggest possible preview by sorting the supported preview sizes
            float optimalRatio = float.MaxValue;
            var optimalPreviewSize = SupportedPreviewSizes
                                        .OrderByDescending(x => x.Width)
                                        .FirstOrDefault();

            IEnumerable<Camera.Size> previewSizes = SupportedPreviewSizes
                                                    .Where(size => size.Width >= sideLength && size.Height >= sideLength);

            foreach (Camera.Size size in previewSizes)
            {
                float sizeRatio = (float)size.Width / size.Height;
                float tempOptimalRatio = Math.Abs(aspectRatio - sizeRatio);

                // The comparison is strict, so the first of equally good sizes is kept. Example:
                // shorter side 1080 with candidates 1920×1080 (off by 0.78) and 1440×1080 (off by
                // 0.33) selects 1440×1080.
                if (tempOptimalRatio < optimalRatio)
                {
                    // The new ratio is better, update it
                    optimalRatio = tempOptimalRatio;
                    optimalPreviewSize = size;
                }
            }

            return optimalPreviewSize;
        }

        private Camera.Size GetOptimalPictureSize(int reqWidth, int reqHeight)
        {
            // Get preview size - it will help picture ratio not to be distorted
            Camera.Size previewSize = GetOptimalPreviewSize(reqWidth, reqHeight);
            // Height/width of the chosen preview. Picture sizes within 0.01 of it keep the same
            // framing as what the user sees.
            float previewSizeRatio = (float)previewSize.Height / previewSize.Width;

            // Get pictures with same ratio of preview
            var picturesWithSimilarRatio = SupportedPictureSizes
                .Where(x => Math.Abs((float)x.Height / x.Width - previewSizeRatio) < 0.01)
                .ToList();

            // First try to find a resolution equal to preview
            // This is the case were our preview is LESS THAN target size
            // Try to sort resolutions per quality needs
            var optimalPictureSize = picturesWithSimilarRatio
                .Where(x => x.Width >= PhotoFileConfiguration.GetQuadraticPhotoSideLength(ImageQuality))
                .OrderBy(x => x.Width)
                .FirstOrDefault();

            // If optimalSize is null, use best size available from supported sizes
            // This is the case were our preview is BIGGER THAN target size
            var bestSizeAvailable = SupportedPictureSizes
                .OrderByDescending(x => x.Width)
                .FirstOrDefault();

            // Returns the narrowest same-ratio size that is at least the quality side length.
            // Example: target 1500 among 4000×3000, 2048×1536 and 1600×1200 gives 1600×1200.
            // Otherwise it returns the widest supported size, whatever its ratio.
            return optimalPictureSize ?? bestSizeAvailable;
        }

        /// <summary>
        /// A second call during a capture is rejected straight away with a null PhotoSaved.
        /// </summary>
        public void TakePicture(Action screenFlash)
        {
            if (IsCameraBusy)
            {
                InvokePhotoCancelled();
                return;
            }

            try
            {
                // The screen-flash action runs synchronously before the shutter.
                screenFlash?.Invoke();

                IsCameraBusy = true;
                //try taking picture
                Camera.TakePicture(null, null, this);
            }
            catch
            {
                // On failure the busy flag is released so the next capture can proceed, and
                // listeners get the null cancellation.
                IsCameraBusy = false;
                InvokePhotoCancelled();
            }

        }

        /// <summary>
        /// Decoding, squaring and saving run on a background task, so PhotoSaved is raised off the
        /// calling thread. The preview is restarted and the busy flag cleared without waiting for
        /// that task, so a new capture may start while the previous photo is still being processed.
        /// </summary>
        public void OnPictureTaken(byte[] data, Camera camera)
        {
            /*
             * On Samsung S9, picture loaded from memory is oriented like in camera preview: happens on standard camera module.
             * Picture is rotated to match device rotation.
             * 
             * On Huawei P10, picture loaded from memory is not rotated, like shown in camera preview: happens on wide-angle camera module
             * Picture is not rotated.
             */

            Task.Run(() => 
            {
                try
                {
                    // A null bitmap means the bytes could not be decoded. That case is reported
                    // together with the data length.
                    var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                    if (bitmap != null)
                    {
                        var squaredBitmap = GetSquaredBitmap(bitmap);
                        // PhotoSaved is raised before the optional album save, so listeners do not
                        // wait for it.
                        var photoFile = PhotoUtils.CreatePhotoFile(squaredBitmap, FileType.Png, imageQuality: ImageQuality);
                        InvokePhotoSaved(photoFile);

                        if (Common.DependencyServices.PhotoUtil.AutoSaveToAlbumEnabled)
                        {
                            PhotoUtils.SaveToAlbum(photoFile, null, null);
                        }
                    }
                    else
                    {
                        InvokePhotoCancelled();
                        CrashReporting.ReportError(new NullReferenceException("CameraPreviewSurface.OnPictureTaken - BitmapFactory.DecodeByteArray returned bitmap null"), new string[] { "Data.Length: " + data.Length });
                    }
                }
                catch (Exception e)
                {
                    InvokePhotoCancelled();
                    CrashReporting.ReportError(e);
                }
            });

            camera?.StartPreview();
            IsCameraBusy = false;
        }

        /// <summary>
        /// Centre-crops to a square, scales it to the quality side length (but never larger than
        /// the photo's short side, so there is no upscaling), and rotates it by the camera angle
        /// around the centre.
        /// </summary>
        private Bitmap GetSquaredBitmap(Bitmap bitmap)
        {
            var angle = GetCameraAngle();

            // rotate shorter side by 90? - crop - scale
            var rect = ComputeBounds(bitmap.Width, bitmap.Height);
            var shortSide = Math.Min(bitmap.Width, bitmap.Height);
            var width = PhotoFileConfiguration.GetQuadraticPhotoSideLength(ImageQuality);
            // Example: a 4000×3000 photo with a quality side of 1500 gives diameter 1500, and a
            // 1000×800 photo gives 800.
            var diameter = (width > Math.Min(bitmap.Width, bitmap.Height)) ? shortSide : width;

            var cimage = Bitmap.CreateBitmap(diameter, diameter, Bitmap.Config.Argb8888);
            var canvas = new Canvas(cimage);

            int rc = canvas.Save();
            // The rotation applies only to the draw below. RestoreToCount undoes it afterwards.
            canvas.Rotate(angle, canvas.Width / 2f, canvas.Height / 2f);
            canvas.DrawBitmap(bitmap, rect, new Rect(0, 0, diameter, diameter), null);
            canvas.RestoreToCount(rc);

            return cimage;
        }

        /// <summary>
        /// Trims half the size difference from each horizontal edge. Example: 4000×3000 gives xoff
        /// 500 and rect 500..3500 × 0..3000, a 3000-pixel square.
        /// </summary>
        private Rect ComputeBounds(int w, int h)
        {
            var xoff = Math.Abs(w - h) / 2;
            var rect = new Rect(xoff, 0, w - xoff, h);
            return rect;
        }

        void InvokePhotoSaved(PhotoFile photo)
        {
            PhotoSaved?.Invoke(this, photo);
        }

        /// <summary>
        /// Cancellation is signalled as a PhotoSaved event carrying null.
        /// </summary>
        void InvokePhotoCancelled()
        {
            InvokePhotoSaved(null);
        }
    }

    public class CameraEventsListener : Java.Lang.Object, INonMarshalingPreviewCallback
    {
        private readonly CameraPreviewSurface CameraView;

        public CameraEventsListener(CameraPreviewSurface cameraView)
        {
            CameraView = cameraView;
        }

        /// <summary>
        /// Wraps the native frame buffer, raises PreviewFrameReady, then returns the same buffer to
        /// the camera's queue so later frames can reuse it.
        /// </summary>
        public void OnPreviewFrame(IntPtr data, Camera camera)
        {
            using var fastJavaByteArray = new FastJavaByteArray(data, true);
            CameraView.OnPreviewFrameReady(fastJavaByteArray);
            camera.AddCallbackBuffer(fastJavaByteArray);
        }
    }

    public class CameraZoomGestureListener : ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        private readonly CameraPreviewSurface CameraView;

        public CameraZoomGestureListener(CameraPreviewSurface cameraView)
        {
            CameraView = cameraView;
        }

        /// <summary>
        /// The detector's scale factor is relative to the previous scale event. Returning true
        /// marks it consumed, so the next factor is measured from here and OnZoom accumulates it.
        /// </summary>
        public override bool OnScale(ScaleGestureDetector detector)
        {
            CameraView.OnZoom(detector.ScaleFactor);

            return true;
        }
    }

    public class CameraGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private readonly CameraPreviewSurface CameraView;

        public CameraGestureListener(CameraPreviewSurface cameraPreview)
        {
            CameraView = cameraPreview;
        }

        /// <summary>
        /// Fires only once the tap is known not to be part of a double tap, and then focuses at it.
        /// </summary>
        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            CameraView.OnFocus(e);

            return true;
        }
    }
}
