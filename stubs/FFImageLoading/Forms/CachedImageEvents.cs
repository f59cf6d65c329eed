// Stands in for FFImageLoading.Forms' CachedImageEvents: the arguments of CachedImage's events.
using System;
using FFImageLoading.Work;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation, LoadingResult loadingResult)
            {
                ImageInformation = imageInformation;
                LoadingResult = loadingResult;
            }

            public ImageInformation ImageInformation { get; }
            public LoadingResult LoadingResult { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; }
        }

        public class FinishEventArgs : EventArgs
        {
            /// <summary>
            /// This stub takes the two flags directly, whereas FFImageLoading's FinishEventArgs
            /// takes the scheduled work and exposes it as ScheduledWork.
            /// </summary>
            public FinishEventArgs(bool isCompleted, bool isCancelled)
            {
                IsCompleted = isCompleted;
                IsCancelled = isCancelled;
            }

            public bool IsCompleted { get; }
            public bool IsCancelled { get; }
        }
    }
}
