/*
 * Decodes QR codes from camera preview frames on a background task and limits how often frames are
 * analyzed. Each frame enters through HandleOnPreviewFrameReady. It checks CanAnalyzeFrame and, if
 * allowed, runs DecodeFrame on the thread pool. A successful decode raises QrCodeFound with the
 * decoded text. The fields _processingTask, _lastPreviewAnalysis and _wasScanned carry state
 * between frames, so only one decode runs at a time and a successful scan forces a longer pause
 * before the next one.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Hardware.Camera2;
using ApxLabs.FastAndroidCamera;
using Common.Droid.Controls.QrScanner;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.Multi.QrCode;
using ZXing.QrCode;

namespace Common.Droid.Controls.QrScanner
{
    public class QrAnalyzer
    {
        /// <summary>
        /// Minimum gap in milliseconds between the starts of two analyses; a frame arriving 100 ms
        /// after the last start is dropped.
        /// </summary>
        private const double DelayBetweenAnalyzingFrames = 150;
        /// <summary>
        /// Longer gap that applies after a successful scan, counted from the start of the decode
        /// that found the code, so the same code is not reported on every frame.
        /// </summary>
        private const double DelayBetweenContinuousScans = 1000;

        private Task _processingTask;
        private bool _wasScanned;
        public event EventHandler<string> QrCodeFound;
        public bool IsAnalyzing { get; private set; } = true;

        DateTime _lastPreviewAnalysis = DateTime.UtcNow;
        CameraPreviewSurface Preview;
        Android.Hardware.Camera.Parameters Parameters;

        public QrAnalyzer(CameraPreviewSurface preview)
        {
            Preview = preview;
            // Every decode takes its preview dimensions from these parameters, which are read once
            // here.
            Parameters = preview.Camera.GetParameters();
        }

        bool CanAnalyzeFrame
        {
            get
            {
                if (!IsAnalyzing)
                    return false;

                // The frame is skipped while the previous decode, or its continuation, is still
                // running.
                if (_processingTask != null && !_processingTask.IsCompleted)
                    return false;

                var msSinceLastPreview = (DateTime.UtcNow - _lastPreviewAnalysis).TotalMilliseconds;
                if (msSinceLastPreview < DelayBetweenAnalyzingFrames)
                    return false;

                if (_wasScanned && msSinceLastPreview < DelayBetweenContinuousScans)
                    return false;

                return true;
            }
        }

        public void HandleOnPreviewFrameReady(FastJavaByteArray fastArray)
        {
            if (!CanAnalyzeFrame)
            {
                return;
            }

            // Cleared before each new decode so that the continuous-scan delay only follows the
            // decode that actually found a code.
            _wasScanned = false;
            _lastPreviewAnalysis = DateTime.UtcNow;

            // The stored task is the continuation. It finishes once the decode ends (it is
            // cancelled when nothing faulted), so its IsCompleted still gates the next frame.
            _processingTask = Task
                .Run(() =>
                {
                    try
                    {
                        DecodeFrame(fastArray);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                })
                .ContinueWith(task => { }, TaskContinuationOptions.OnlyOnFaulted);
        }

        void DecodeFrame(FastJavaByteArray fastArray)
        {
            var cWidth = Parameters.PreviewSize.Width;
            var cHeight = Parameters.PreviewSize.Height;

            // AutoRotate lets ZXing also try rotated images, and TryInverted also tries
            // light-on-dark codes; a new reader is built for each frame.
            var barcodeReader = new BarcodeReader
            {
                AutoRotate = true,
                TryInverted = true
            };

            var rotate = false;
            var newWidth = cWidth;
            var newHeight = cHeight;

            try
            {
                var cameraRotation = Preview.LastCameraDisplayOrientationDegree;
                // At a display orientation of 90 or 270 the sensor image is sideways, so the
                // luminance source is rotated counterclockwise before decoding.
                if (cameraRotation == 90 || cameraRotation == 270)
                {
                    rotate = true;
                    newWidth = cHeight;
                    newHeight = cWidth;
                }

                Result result = null;

                // Wraps the whole YUV frame with no cropping (offset 0,0 with the full width and
                // height).
                LuminanceSource lsource = new FastJavaByteArrayYUVLuminanceSource(
                    fastArray, cWidth, cHeight, 0, 0, cWidth, cHeight);

                if (rotate)
                    lsource = lsource.rotateCounterClockwise();

                result = barcodeReader.Decode(lsource);

                // The frame buffer is released once decoding is done, before the result is
                // reported.
                fastArray.Dispose();
                fastArray = null;

                if (result != null)
                {
                    _wasScanned = true;
                    // This runs on a thread-pool thread, so handlers that touch the UI must switch
                    // to the main thread.
                    QrCodeFound?.Invoke(this, result.Text);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
