using System;

namespace Common.BimEngine
{
    public static partial class Loader
    {
        /// <summary>
        /// How far a model download is, in whole megabytes.
        /// </summary>
        public class BimDownloadProgress
        {
            public BimDownloadProgress(long doneBytes, long totalBytes)
            {
                DoneMB = (int)(doneBytes / BytesPerMB);
                TotalMB = (int)Math.Ceiling(totalBytes / BytesPerMB);
            }

            public int DoneMB { get; }
            public int TotalMB { get; }
        }
    }
}
