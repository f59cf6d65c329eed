/*
 * Prepares project data for offline use. It downloads a drawing's geometry, using a DC2 file or
 * else a zipped tile set unpacked into the drawing's local folder, along with its grid lines and
 * snapping. It fetches room data for a drawing's building and gathers the URLs of photos,
 * thumbnails and files referenced by task reports, checklists, checklist templates and control
 * plan registrations. The photo and thumbnail collectors all go through AddPhoto, which drops
 * empty URLs and ones DataCache already holds, so their lists contain only what still has to be
 * fetched. DownloadPhotos and DownloadPhotosAsync pass such lists to DataCache, and
 * GetErrorMessage turns per-category failure counts into a title and message for the user.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Common.Caching;
using Common.DependencyServices;
using Common.DependencyServices.FileServices;
using Common.Extensions;
using Common.Models.Checklist;
using Common.Utilities;
using System.Net.Http;
using System.Threading.Tasks;
using BimServer.Domain.Model;
using BimServer.Shared.Models;
using Common.BimEngine;
using Common.Caching.Synchronization;
using NordeBex.ClientLib;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Utilities.FieldChallenge;
using Field.Utilities.FieldWorkspaceUtilities;
using Field.ViewModels.Popups;
using Newtonsoft.Json;
using Syncfusion.PdfViewer.Parser.CMap;
using static Common.Caching.DataCache;
using Common.Models;
using Field.Caching;
using Common.Services;
using RalsaRoNetStandard.Util;
using Field.Service;
using TileEngine.Core;
using Syncfusion.PdfViewer.Parser.Functions;

namespace Field.Utilities
{
    static class OfflineUtilities
    {
        /// <summary>
        /// Uses the DC2 file when GetOrDownloadDc2File reports it available (Item1 true) and
        /// otherwise falls back to the zipped tile set; grid lines and snapping are fetched in both
        /// cases, after the drawing itself.
        /// </summary>
        public static async Task DownloadDrawingAsync(BimDrawing drawing, HttpClient client = null)
        {
            var exists = await DC2Render.GetOrDownloadDc2File(drawing.Geometry.CachePath.HTTPSify());
            if (!exists.Item1)
            {
                await DownloadDrawingTilesAsync(drawing, client);
            }
            await LocationUtilities.GetOrDownloadGridLinesAsync(drawing, false);
            await LocationUtilities.GetOrDownloadSnappingAsync(drawing, false);
        }

        /// <summary>
        /// Streams "&lt;CachePath&gt;.zip" into a temporary file in the cache folder, extracts its
        /// entries under the drawing's local path and removes the temporary file afterwards, even
        /// when extraction throws. A null client is replaced with a new HttpClient.
        /// </summary>
        private static async Task DownloadDrawingTilesAsync(BimDrawing drawing, HttpClient client)
        {
            var url = drawing.Geometry.CachePath.HTTPSify();

            client = client ?? new HttpClient();
            using (var fileStream = await client.GetStreamAsync(url + ".zip"))
            {
                var fileSystem = DependencyServiceFactory.FileSystem;

                var drawingPath = DrawingUtilities.GetLocalDrawingPath(drawing);
                var tilePath = DrawingUtilities.GetLocalTilePath();
                // The drawing's PrefixedID in the file name keeps the temporary zips of different
                // drawings apart; two simultaneous downloads of the same drawing share one path
                // and are serialized by the lock on it.
                var zipPath = fileSystem.CacheFolderPath + "/" + drawing.PrefixedID + "temp.zip";

                // create the local directories if they don't already exist
                lock (String.Intern(tilePath))
                {
                    // Locking on the interned path string gives every caller with an equal path
                    // the same lock object, so concurrent downloads don't race on creating the
                    // folder.
                    if (!Directory.Exists(tilePath))
                        Directory.CreateDirectory(tilePath);
                }

                try
                {
                    lock (String.Intern(zipPath))
                    {
                        // A zip left over from an earlier interrupted run is removed before the
                        // new stream is written.
                        if (File.Exists(zipPath))
                            File.Delete(zipPath);
                        fileSystem.WriteStream(zipPath, fileStream);

                        // unzip the file and write to cache
                        using (var zipToOpen = File.OpenRead(zipPath))
                        {
                            using (var archive = new System.IO.Compression.ZipArchive(zipToOpen, System.IO.Compression.ZipArchiveMode.Read))
                            {
                                foreach (var entry in archive.Entries)
                                {
                                    using (var entryStream = entry.Open())
                                    {
                                        // zip files created on the server may start their entry names with an
                                        // extra backslash, which is also interpreted as a separator char
                                        string cleanEntryName = entry.FullName.TrimStart('\\').Replace('\\', '/');
                                        // For example "\tiles\0\1.png" becomes "tiles/0/1.png",
                                        // while a name ending in "/" is a directory entry and is
                                        // skipped, since folders are created from the file paths
                                        // below.
                                        if (cleanEntryName.Length == 0 || cleanEntryName.EndsWith("/"))
                                            continue;
                                        string destinationPath = Path.Combine(drawingPath, cleanEntryName);
                                        // Entries whose combined path resolves outside
                                        // drawingPath, such as "../other/x.png", are skipped
                                        // instead of written.
                                        if (!IsInsideFolder(drawingPath, destinationPath))
                                            continue;
                                        // Creates the intermediate folders for nested entries;
                                        // CreateDirectory does nothing for folders that already
                                        // exist.
                                        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));

                                        fileSystem.WriteStream(destinationPath, entryStream);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Takes the same lock as the write, so cleanup waits until another call for
                    // the same drawing has finished extracting from this zip.
                    lock (String.Intern(zipPath))
                    {
                        if (File.Exists(zipPath))
                            File.Delete(zipPath);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks ordinally that path starts with folder
        /// plus exactly one trailing separator. Example: folder "/c/d1" gives root "/c/d1/";
        /// "/c/d1/../d2/a" resolves to "/c/d2/a" and fails, and "/c/d10/a" also fails because of
        /// the separator. A null or empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Prefers the building cached for the drawing and returns that download result directly;
        /// only when no building data is cached does it use buildingBaseID, returning false when
        /// that is null or its download fails.
        /// </summary>
        public static async Task<bool> DownloadDrawingRoomsAsync(string drawingExternalID, int? buildingBaseID)
        {
            var buildingData = ProjectCache.Instance.Bim.GetBuildingData(drawingExternalID);
            if (buildingData != null)
                return await Loader.DownloadRoomsAsync(Services.WS.Bim, buildingData.Building.BaseID);
            if (buildingBaseID != null)
                if (await Loader.DownloadRoomsAsync(Services.WS.Bim, buildingBaseID.Value))
                    return true;
            return false;
        }

        /// <summary>
        /// Returns false when no building base ID is cached for the drawing; otherwise true if the
        /// cached rooms are already the latest or a fresh download succeeds.
        /// </summary>
        public static async Task<bool> DownloadDrawingRoomsAsync(string drawingExternalID)
        {
            var buildingBaseID = ProjectCache.Instance.Bim.GetBuildingData(drawingExternalID)?.Building?.BaseID;
            if (buildingBaseID == null)
                return false;
            if (await Loader.HasLatestRooms(Services.WS.Bim, buildingBaseID.Value))
                return true;
            if (await Loader.DownloadRoomsAsync(Services.WS.Bim, buildingBaseID.Value))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the IDs of tasks whose cached copy is outdated or incomplete for their latest
        /// revision; a null task list gives an empty list.
        /// </summary>
        public static List<int> GetOutdatedOrIncomplete(int projectID, IEnumerable<TaskOfflineItem> tasks)
        {
            var cache = ProjectCache.Instance.GetTaskCache(projectID);
            return tasks?.Where(t => cache.IsOutdatedOrIncomplete(t.TaskID, t.LatestRevisionID)).Select(t => t.TaskID).ToList() ?? new List<int>();
        }

        /// <summary>
        /// Every check goes through DeleteDraftIfOutdated, so this call has that side effect as
        /// well as returning IDs; a null input gives an empty list.
        /// </summary>
        public static List<int> GetOutdated(IEnumerable<APP_Draft> drafts)
        {
            return drafts?.Where(d => IsDraftOutdated(d.DraftID)).Select(c => c.DraftID).ToList() ?? new List<int>();
        }

        private static bool IsDraftOutdated(int draftID)
        {
            // RunSync blocks the calling thread until the asynchronous check completes.
            return ProjectCache.Instance.DraftList.DeleteDraftIfOutdated(draftID).RunSync();
        }

        public static void AddPhoto(IEnumerable<string> urls, List<string> photos)
        {
            urls.ForEach(url => AddPhoto(url, photos));
        }

        /// <summary>
        /// Skips null or empty URLs and, after switching them to HTTPS, any URL that DataCache
        /// already contains; duplicates already in photos are not filtered.
        /// </summary>
        public static void AddPhoto(string url, List<string> photos)
        {
            photos = photos ?? new List<string>();
            if (String.IsNullOrEmpty(url))
                return;
            url = url.HTTPSify();
            if (DataCache.Instance.Contains(url))
                return;
            photos.Add(url);
        }

        public static List<string> GetPhotos(IEnumerable<APP_TaskReport> reports)
        {
            return (reports?.SelectMany(GetPhotos).ToList()) ?? new List<string>();
        }

        public static List<string> GetThumbnails(this IEnumerable<TaskOfflineItem> items)
        {
            var photos = new List<string>();
            foreach (var item in items)
                AddPhoto(item.ThumbnailUrl, photos);
            return photos;
        }

        /// <summary>
        /// Collects the near and far 2D location images, the 3D location image, and each entry
        /// attachment's file and thumbnail URLs.
        /// </summary>
        public static List<string> GetPhotos(APP_TaskReport report)
        {
            var photos = new List<string>();
            AddPhoto(LocationUtilities.LocationImage2DNear(report), photos);
            AddPhoto(LocationUtilities.LocationImage2DFar(report), photos);
            AddPhoto(LocationUtilities.LocationImage3D(report), photos);
            foreach (var entry in report.Entries)
            {
                AddPhoto(entry.Attachments?.Select(x => TaskUtilities.GetFileUrl(x)), photos);
                AddPhoto(entry.Attachments?.Select(x => x.ThumbnailUrl), photos);
            }
            // AddPhoto only rejects null or empty strings, so this step drops URLs that are
            // whitespace only.
            photos.RemoveAll(string.IsNullOrWhiteSpace);
            return photos;
        }

        /// <summary>
        /// Narrower than GetPhotos(report): it takes only the 3D location image and the attachments
        /// with no AreaFileRevisionID, resolved from RemoteFileUrl rather than through
        /// TaskUtilities.GetFileUrl.
        /// </summary>
        public static List<string> GetSafetyObservationToIssuePhotos(APP_TaskReport report)
        {
            var photos = new List<string>();
            AddPhoto(LocationUtilities.LocationImage3D(report), photos);
            foreach (var entry in report.Entries)
            {
                var attachments = entry.Attachments?.Where(x => x.AreaFileRevisionID == null).ToList();
                AddPhoto(attachments?.Select(x => FieldUtilities.GetURL(x.RemoteFileUrl)), photos);
                AddPhoto(attachments?.Select(x => x.ThumbnailUrl), photos);
            }
            photos.RemoveAll(string.IsNullOrWhiteSpace);
            return photos;
        }

        public static List<string> GetPhotos(this List<Checklist> checklists)
        {
            return (checklists?.SelectMany(GetPhotos).ToList()) ?? new List<string>();
        }

        /// <summary>
        /// Only Signature and Image items contribute: their value, their preview and, when set, the
        /// image path without annotations. A null checklist gives an empty list.
        /// </summary>
        public static List<string> GetPhotos(Checklist checklist)
        {
            var photos = new List<string>();
            if (checklist == null)
                return photos;
            foreach (ChecklistItemBase itemBase in checklist.Items)
            {
                ChecklistItem item = ChecklistExtensions.CastAsField(itemBase);
                if (item.DataTypeEnum == ChecklistItemDataType.Signature || item.DataTypeEnum == ChecklistItemDataType.Image)
                {
                    AddPhoto(item.Value.GetURL(), photos);
                    var preview = item.PreviewValue;
                    // Image previews are converted with GetURL, while signature previews are added
                    // as they are.
                    if (item.DataTypeEnum == ChecklistItemDataType.Image)
                        preview = preview.GetURL();
                    AddPhoto(preview, photos);
                    if (!string.IsNullOrWhiteSpace(item.ImagePathWithoutAnnotations)) AddPhoto(item.ImagePathWithoutAnnotations.GetURL(), photos);
                }
            }
            return photos;
        }

        public static List<string> GetFiles(this List<ChecklistTemplate> templates)
        {
            return (templates?.SelectMany(GetFiles).ToList()) ?? new List<string>();
        }

        /// <summary>
        /// Collects the description file URLs of all nested template items and, for PDF-type
        /// templates, the PDF template URL; unlike the photo collectors, these are not checked
        /// against the cache.
        /// </summary>
        public static List<string> GetFiles(ChecklistTemplate template)
        {
            var files = template.GetItemsRecursively().SelectMany(x => x.DescriptionFiles).Select(x => x.GetFileUrl()).ToList();
            if (FieldChecklistUtilities.IsChecklistPDFType(template))
                files.Add(template.ChecklistPdfTemplateUrl);
            return files;
        }

        internal static List<string> GetPhotos(List<APP_ControlPlanRegistration> registrations)
        {
            return (registrations?.SelectMany(GetPhotos).ToList()) ?? new List<string>();
        }

        /// <summary>
        /// Adds each photo's URL and its thumbnail; a null registration gives an empty list.
        /// </summary>
        public static List<string> GetPhotos(this APP_ControlPlanRegistration registration)
        {
            var photos = new List<string>();
            if (registration == null)
                return photos;

            AddPhoto(registration.Photos.Select(x => x.Url.GetURL()), photos);
            AddPhoto(registration.Photos.Select(x => x.Thumbnail), photos);
            return photos;
        }

        public static void DownloadPhotos(APP_TaskReport report, Action success, Action<Exception> error)
        {
            DownloadPhotos(GetPhotos(report), success, error);
        }

        public static void DownloadPhotos(List<APP_TaskReport> reports, Action success, Action<Exception> error)
        {
            DownloadPhotos(reports.SelectMany(GetPhotos).ToList(), success, error);
        }

        public static void DownloadPhotos(List<string> photos, Action success, Action<Exception> error)
        {
            
            // With nothing to fetch, success is reported at once and the cache is not called.
            if (photos == null || photos.Count == 0)
            {
                success?.Invoke();
                return;
            }
            // Errors are forwarded to error, and success runs whenever DataCache invokes its
            // completion callback.
            DataCache.Instance.DownloadAndAdd(photos, e => error?.Invoke(e), u => success?.Invoke(), 3);
        }

        public static Task DownloadPhotosAsync(List<string> photos)
        {
            return DataCache.Instance.DownloadAndAddAsync(photos, 10);
        }

        /// <summary>
        /// Returns a (title, message) pair. Example: tasksFailed 2 with all others 0 gives "Error"
        /// and a message made of the header, a blank line, "2 tasks could not be downloaded." from
        /// the plural form, then the retry hint. All zeros give "Done" and the offline-ready text.
        /// Lines follow a fixed order: tasks, checklists, registrations, drafts, drawings.
        /// </summary>
        public static (string, string) GetErrorMessage(int tasksFailed, int checklistsFailed, int controlPlanRegistrationsFailed, int draftsFailed, int drawingsFailed)
        {
            if (tasksFailed > 0 || checklistsFailed > 0 || controlPlanRegistrationsFailed > 0 || drawingsFailed > 0 || draftsFailed > 0)
            {
                var errorMessage = "Preparing for offline is complete, but there were some problems:".T() + "\n";
                if (tasksFailed > 0)
                    errorMessage = errorMessage + "\n" + Language.TranslateNumber(tasksFailed, "1 task could not be downloaded.", "{0} tasks could not be downloaded.");
                if (checklistsFailed > 0)
                    errorMessage = errorMessage + "\n" + Language.TranslateNumber(checklistsFailed, "1 checklist could not be downloaded.", "{0} checklists could not be downloaded.");
                if (controlPlanRegistrationsFailed > 0)
                    errorMessage = errorMessage + "\n" + Language.TranslateNumber(controlPlanRegistrationsFailed, "1 registration could not be downloaded.", "{0} registrations could not be downloaded.");
                if (draftsFailed > 0)
                    errorMessage = errorMessage + "\n" + Language.TranslateNumber(draftsFailed, "1 draft could not be downloaded.", "{0} drafts could not be downloaded.");
                if (drawingsFailed > 0)
                    errorMessage = errorMessage + "\n" + Language.TranslateNumber(drawingsFailed, "1 drawing could not be downloaded.", "{0} drawings could not be downloaded.");
                errorMessage = errorMessage + "\n\n" + "Try again to download the missing data.".T();
                return ("Error".T() , errorMessage);
            }
            else
            {
                return ("Done".T(), "You can now use the app offline.".T());
            }
        }
    }
}
