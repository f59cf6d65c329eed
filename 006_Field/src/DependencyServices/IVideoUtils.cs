/*
 * Platform contract for video work: extracting frames at a per-second count, as PNG or not;
 * reading a video's duration; converting a video to a frame rate under a cancellation source; and
 * getting a metadata file.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Field.DependencyServices
{
    public interface IVideoUtils
    {
        Task<System.Collections.Generic.List<string>> GetFramesFromVideo(string videoPath, int framesToRetrievePerSecond, bool usePNG);
        Task<System.TimeSpan> GetVideoDuration(string filePath);
        string ConvertVideo(string videoPathToConvert, double fps, CancellationTokenSource cts);
        string GetMetaDataFile(string videoPath);
    }
}
