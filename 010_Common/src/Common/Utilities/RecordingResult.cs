using System;
using System.IO;
using System.Threading.Tasks;
using Common.Models;

namespace Common.Utilities
{
    /// <summary>
    /// A video the 360 camera has just recorded: where it is on the camera, what the camera said
    /// about it (options, state, device) and the client still connected to the camera.
    /// <see cref="HandleRecordedVideo"/> fetches its thumbnail to the device.
    /// </summary>
    public class RecordingResult
    {
        /// <summary>
        /// What handling the recorded video gave.
        /// </summary>
        public class HandleResult
        {
            public bool IsSuccessful { get; set; }

            /// <summary>
            /// The video's file name on the camera; null when handling failed.
            /// </summary>
            public string FileName { get; set; }

            /// <summary>
            /// The thumbnail kept on the device; null when the camera gave none.
            /// </summary>
            public string ThumbnailPath { get; set; }

            public SharedOscClient Client { get; set; }

            /// <summary>
            /// The camera's /osc/info answer.
            /// </summary>
            public object OscInfo { get; set; }
        }

        public SharedOscClient Client { get; set; }

        /// <summary>
        /// The video's URL on the camera.
        /// </summary>
        public string FileUrl { get; set; }

        /// <summary>
        /// With its dot, e.g. ".MP4".
        /// </summary>
        public string FileExtension { get; set; }

        public long FileSizeInBytes { get; set; }
        public int VideoFps { get; set; }
        public double RecordingDurationInSeconds { get; set; }
        public int RemainingVideoSeconds { get; set; }

        /// <summary>
        /// The camera's options when recording ended, as read ({ "options": { ... } }).
        /// </summary>
        public dynamic AllOptions { get; set; }

        /// <summary>
        /// The camera's /osc/state answer when recording ended.
        /// </summary>
        public object State { get; set; }

        /// <summary>
        /// The camera's /osc/info answer (model, serial number, ...).
        /// </summary>
        public object DeviceInfo { get; set; }

        /// <summary>
        /// The folder thumbnails are kept in.
        /// </summary>
        public static string ThumbnailFolder { get; set; } = Path.Combine(Path.GetTempPath(), "SiteWalkThumbnails");

        /// <summary>
        /// Fetches the video's thumbnail from the camera, telling the progress as (fraction,
        /// text, animation length in ms). Fails (IsSuccessful false) when the camera has no video
        /// or can't be reached.
        /// </summary>
        public async Task<HandleResult> HandleRecordedVideo(IProgress<(double, string, uint)> progress)
        {
            var result = new HandleResult { Client = Client, OscInfo = DeviceInfo };
            if (Client == null || string.IsNullOrEmpty(FileUrl))
                return result;

            var fileName = Path.GetFileName(Uri.TryCreate(FileUrl, UriKind.Absolute, out var url) ? url.LocalPath : FileUrl);
            progress?.Report((0.1, L.T("Processing recording..."), 250));
            try
            {
                Directory.CreateDirectory(ThumbnailFolder);
                var thumbnailPath = Path.Combine(ThumbnailFolder, Path.GetFileNameWithoutExtension(fileName) + ".jpg");
                using (var thumbnail = await Client.GetFileStream(FileUrl + "?type=thumb"))
                using (var file = File.Create(thumbnailPath))
                    await thumbnail.CopyToAsync(file);
                result.ThumbnailPath = thumbnailPath;
                result.FileName = fileName;
                result.IsSuccessful = true;
                progress?.Report((1.0, L.T("Recording processed"), 250));
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e, "Handling recorded video " + FileUrl);
            }
            return result;
        }
    }
}
