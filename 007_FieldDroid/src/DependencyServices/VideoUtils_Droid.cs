/*
 * Provides Android video helpers built on MediaMetadataRetriever and FFmpegKit. GetFramesFromVideo
 * and GetVideoDuration read container metadata, and GetFramesFromVideo also saves sampled frames
 * as image files. ConvertVideo and GetMetaDataFile run ffmpeg with argument arrays and write to
 * new temporary .MP4 paths. When a run fails, both send the session log to crash reporting and
 * throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Media;
using Android.Media.Session;
using Com.Arthenica.Ffmpegkit;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.DependencyServices;
using Java.Lang;
using System.Threading.Tasks;
using System.Threading;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(Field.Droid.DependencyServices.VideoUtils_Droid))]
namespace Field.Droid.DependencyServices
{
    public class VideoUtils_Droid : IVideoUtils
    {
        public async Task<List<string>> GetFramesFromVideo(string videoPath, int framesToRetrievePerSecond, bool usePNG)
        {
            var mediaRetriever = new Android.Media.MediaMetadataRetriever();
            await mediaRetriever.SetDataSourceAsync(videoPath);

            var totalFrames = mediaRetriever.ExtractMetadata(MetadataKey.VideoFrameCount);
            var duration = mediaRetriever.ExtractMetadata(MetadataKey.Duration);

            // Missing metadata becomes an empty string, which int.Parse rejects with a
            // FormatException.
            int frameCount = int.Parse(totalFrames ?? string.Empty);
            int durationMs = int.Parse(duration ?? string.Empty);
            // Frame rate is derived from the frame count and duration. For example, 90 frames over
            // 3000 ms gives 30 fps. Asking for 10 fps then takes every third frame, at indices 0,
            // 3 and so on up to 87. Asking for 60 fps floors the interval to 0, which Max raises
            // to 1, so every frame is taken.
            var videoFrameRate = ((double) frameCount * 1000) / durationMs;

            // Frames to skip between each frame retreival e.g. if frame rate is 60fps and we want 10fps, we'll take every 6th frame
            int frameRetrievalInterval = System.Math.Max(1, (int)Java.Lang.Math.Floor(videoFrameRate / framesToRetrievePerSecond));

            List<string> outputPaths = new List<string>();

            for (int frameIndex = 0; frameIndex<frameCount; frameIndex+= frameRetrievalInterval)
            {
                try
                {
                    using var bitmap = mediaRetriever.GetFrameAtIndex(frameIndex);
                    // Zero-padding to eight digits, so 42 becomes 00000042, makes the file names
                    // sort in frame order.
                    var frame = frameIndex.ToString("D8");

                    var imageOutputPath = DocumentFileUtilities.GetTemporaryDocumentFilePath(usePNG ? ".png" : ".jpg", $"Index_{frame}_");

                    using (var stream = new FileStream(imageOutputPath, FileMode.CreateNew))
                    {
                        // Only frames that decode and compress, at quality 100, are added to the
                        // result list.
                        if (bitmap != null && await bitmap.CompressAsync(usePNG ?  Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, 100, stream))
                        {
                            outputPaths.Add(imageOutputPath);
                        }
                    }
                    bitmap?.Recycle();
                }
                catch(IllegalStateException ex) // Android returns IllegalStateException when unable to get frame at index i think
                {
                    // Don't fail due to a single frame not retrieved
                }
            }

            return outputPaths;
        }

        public async Task<TimeSpan> GetVideoDuration(string filePath)
        {
            var mediaRetriever = new Android.Media.MediaMetadataRetriever();
            await mediaRetriever.SetDataSourceAsync(filePath);

            var durationString = mediaRetriever.ExtractMetadata(MetadataKey.Duration);
            // The duration metadata is in milliseconds, so "2500" gives 2.5 seconds.
            return TimeSpan.FromMilliseconds(double.Parse(durationString));
        }

        public string ConvertVideo(string videoPathToConvert, double fps, CancellationTokenSource cts)
        {

            // Cancelling the token calls FFmpegKit.Cancel; the registration is disposed when the
            // method returns.
            using var token = cts.Token.Register(() => FFmpegKit.Cancel());

            var outputPath = DocumentFileUtilities.GetTemporaryDocumentFilePath(".MP4", "");

            // The invariant culture keeps a dot in the frame rate, giving fps=29.97 rather than
            // fps=29,97. The ultrafast preset favors speed, and -an drops the audio.
            var arguments = new[] { "-i", videoPathToConvert, "-filter:v", $"fps={fps.ToString(System.Globalization.CultureInfo.InvariantCulture)}", "-preset", "ultrafast", "-an", outputPath };

            // A bit of a hack, see: https://github.com/arthenica/ffmpeg-kit/issues/135
            FFmpegKitConfig.IgnoreSignal(Signal.Sigxcpu);

            // A cancellation requested before this point ends the method before ffmpeg starts.
            cts.Token.ThrowIfCancellationRequested();

            using (var session = FFmpegKit.ExecuteWithArguments(arguments))
            {
                if (ReturnCode.IsSuccess(session.ReturnCode))
                {
                    return outputPath;
                }
                else if (ReturnCode.IsCancel(session.ReturnCode)) // Ends up at same point but for debugging putting seperate
                {
                    // Throws OperationCanceledException when the token is cancelled; otherwise
                    // control falls through to the failure report below.
                    cts.Token.ThrowIfCancellationRequested();
                }

                CrashReporting.ReportError("Android re-encoding failed!", session.LogsAsString);
                throw new System.Exception("Conversion failed...");
            }
        }

        public string GetMetaDataFile(string videoPath)
        {
            var outputPath = DocumentFileUtilities.GetTemporaryDocumentFilePath(".MP4", "");

            // A bit of a hack, see: https://github.com/arthenica/ffmpeg-kit/issues/135
            FFmpegKitConfig.IgnoreSignal(Signal.Sigxcpu);

            // Copies the stream at index 3 of the first input, without re-encoding, into the
            // output file.
            var arguments = new[] { "-i", videoPath, "-map", "0:3", "-c", "copy", outputPath };

            using (var session = FFmpegKit.ExecuteWithArguments(arguments))
            {
                if (ReturnCode.IsSuccess(session.ReturnCode))
                {
                    return outputPath;
                }

                CrashReporting.ReportError("Android metadata extraction failed!", session.LogsAsString);
                throw new System.Exception("Metadata extraction failed...");
            }
        }
    }
}
