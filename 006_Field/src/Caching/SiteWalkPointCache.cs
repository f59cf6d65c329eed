/*
 * Loads site walk point data, which is a capture location point plus its first photo's image
 * bytes. Concurrent requests for the same point share a single load. A lock-guarded dictionary
 * maps each point ID to the TaskCompletionSource of its running load. The entry is removed when
 * the load ends, so a later request starts a new load that reads through the point and image
 * caches first.
 */
using Common.Caching;
using Common.Logging;
using Common.Utilities;
using Field.Service;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    public class SiteWalkPointCache : CaptureLocationPointCache
    {
        /// <summary>
        /// Holds only loads in progress, and is always accessed under a lock on the dictionary
        /// itself.
        /// </summary>
        private Dictionary<int, TaskCompletionSource<SiteWalkPointData>> LoadingCaptureLocationPoints;

        public SiteWalkPointCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            LoadingCaptureLocationPoints = new Dictionary<int, TaskCompletionSource<SiteWalkPointData>>();
        }

        public bool IsLoadingCaptureLocationPoint(int locationPointID)
        {
            lock (LoadingCaptureLocationPoints)
            {
                return LoadingCaptureLocationPoints.ContainsKey(locationPointID);
            }
        }

        private async Task<APP_CaptureLocationPoint> GetOrDownloadSiteWalkLocationPointAsync(int locationPointID)
        {
            var cache = await GetCaptureLocationPoint(locationPointID);
            if (cache != null)
            {
                return cache;
            }

            return await LoadCaptureLocationPointAsync(locationPointID);
        }

        public Task<SiteWalkPointData> GetSiteWalkPointDataAsync(int locationPointID)
        {
            var tcs = new TaskCompletionSource<SiteWalkPointData>();

            lock (LoadingCaptureLocationPoints)
            {
                // A second caller for a point that is still loading, for example ID 7, gets the
                // first caller's task instead of starting another load.
                if (LoadingCaptureLocationPoints.TryGetValue(locationPointID, out var res))
                {
                    return res.Task;
                }

                // Registering before the work starts means any call arriving from now on joins
                // this load.
                LoadingCaptureLocationPoints[locationPointID] = tcs;
            }

            _ = Task.Run(async () =>
            {
                try
                {
                    var capturePoint = await GetOrDownloadSiteWalkLocationPointAsync(locationPointID);
                    // The first item's photo file serves as the marker, and its ImageURL is the
                    // image that gets fetched.
                    var marker = capturePoint.Items.Select(p => p.ToCapturePhotoFile()).FirstOrDefault();
                    var data = await GetOrDownloadImage(marker.ImageURL);

                    tcs.TrySetResult(new SiteWalkPointData() { CaptureLocationPoint = capturePoint, ImageData = data });
                }
                catch (Exception e)
                {
                    // Failures go through the shared task, so every caller waiting on this point
                    // sees the same exception.
                    tcs.TrySetException(e);
                }
                finally
                {
                    // Removing the entry in finally, on success or failure, makes
                    // IsLoadingCaptureLocationPoint return false and lets a later call retry.
                    lock (LoadingCaptureLocationPoints)
                    {
                        LoadingCaptureLocationPoints.Remove(locationPointID);
                    }
                }
            });

            return tcs.Task;
        }

        public void PreloadPoints(List<int> locationPoints)
        {
            // Each point becomes a factory that starts GetSiteWalkPointDataAsync for it. The
            // factories are passed to RunConcurrently with 5 as its second argument.
            CalbedexUtil.RunConcurrently(
                locationPoints.Select(point => new Func<Task>(() => Task.Run(() => { GetSiteWalkPointDataAsync(point); }))).ToList(),
                5);
        }

        private async Task<byte[]> GetOrDownloadImage(string imageURL)
        {
            return await Task.Run(async () =>
            {
                // Reads DataCache first and calls GetOrDownload only when no bytes are held for
                // the URL.
                byte[] data = DataCache.Instance.Get(imageURL);
                if (data == null)
                {
                    data = (await DataCache.Instance.GetOrDownload(imageURL)).GetBytes();
                }
                return data;
            });
        }
    }
}
