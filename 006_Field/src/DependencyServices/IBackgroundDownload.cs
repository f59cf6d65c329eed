/*
 * Platform contract to start a download to a file path, with success and error callbacks, and to
 * stop downloads.
 */
using System;

namespace Field.DependencyServices
{
    public interface IBackgroundDownload
    {
        void CreateBackgroundDownloadTask(string url, string destinationFilePath, Action success, Action<string> error);
        void StopDownloads();
    }
}
