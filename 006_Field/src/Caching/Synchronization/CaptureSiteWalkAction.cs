/*
 * Holds an outbox action for a recorded site walk video. StoreCaptureInfo records the file path,
 * size, extension and a device name built from the camera's reported info, and SetPostSiteWalkItem
 * attaches the post data. An action built with IDs starts with processing disabled, and
 * EnableProcessingIfReady lifts that only once binary items exist. Process then uploads the
 * matching file parts five at a time, skipping parts the server already holds unless
 * OverrideFileParts is set, and finally commits the site walk record.
 */
using Common.Models;
using Common.Utilities;
using Field.Service;
using Field.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using String = System.String;
using static Common.Utilities.L;

namespace Field.Caching.Synchronization
{
    public class CaptureSiteWalkAction : FieldSyncAction<APP_PostCaptureSiteWalk, CaptureSiteWalkAuxiliaryData>
    {
        public override string ProcessingMessage => T("This SiteWalk can be accessed once it has been sent.");

        public string SiteWalkBatchUploadGuid { get; set; }

        public string FilePath { get; set; }

        public string DeviceName { get; set; }

        public long FileSizeInBytes { get; set; }

        public CaptureSiteWalkError? ErrorType { get; set; }

        public bool IsRecordingChanged { get; set; }

        public string VideoFileExtension { get; set; }

        public CaptureSiteWalkAction()
        {

        }

        public CaptureSiteWalkAction(int projectID, string guid, string siteWalkBatchUploadGuid)
        {
            this.ProjectID = projectID;
            this.ObjectGuid = guid;
            this.SiteWalkBatchUploadGuid = siteWalkBatchUploadGuid;
            // Processing stays blocked until EnableProcessingIfReady finds binary items attached,
            // so the upload cannot start before the video parts are stored.
            this.DisableProcessing = true;
            this.DisableProcessingMessage = T("Video not transferred.");
        }

        public void SetPostSiteWalkItem(APP_PostCaptureSiteWalk postItem)
        {
            this.Data = postItem;
            ObjectID = postItem.ID;
        }

        public void StoreCaptureInfo(RecordingResult recordingResult)
        {
            FilePath = recordingResult.FileUrl;
            FileSizeInBytes = recordingResult.FileSizeInBytes;
            VideoFileExtension = recordingResult.FileExtension;
            // DeviceInfo is round-tripped through JSON so its serialNumber and model keys can be
            // read dynamically; a missing key throws here.
            dynamic deviceInfo = JsonConvert.DeserializeObject(recordingResult.DeviceInfo.ToString());
            var serialNumber = deviceInfo["serialNumber"].ToString();
            // For example, model "RICOH THETA X" with serial "12345" gives "YR12345", and any
            // other model gives a "YN" prefix.
            var modelPrefix = deviceInfo["model"].ToString() == "RICOH THETA X" ? "YR" : "YN";
            DeviceName = modelPrefix + serialNumber;
        }

        public bool HasDownloadInformation() => FilePath != null && DeviceName != null;

        /// <summary>
        /// Relies on the prefix written by StoreCaptureInfo: "YR" maps to Theta X and anything else
        /// to Theta Z1. DeviceName must already be set, or StartsWith throws on null.
        /// </summary>
        public Camera360 GetRicohCameraModel()
        {
            if (!DeviceName.StartsWith("YR"))
            {
                return Camera360.RicohThetaZ1;
            }
            return Camera360.RicohThetaX;
        }

        public void EnableProcessingIfReady()
        {
            if (HasBinaryitems())
            {
                this.DisableProcessing = false;
            }
        }

        public override async void Process()
        {
            try
            {
                // A disabled action reports failure with an empty exception instead of committing,
                // so the item stays unsent.
                if (DisableProcessing)
                {
                    var exception = new Exception();
                    DispatchProcessFailedEvent(exception);
                    return;
                }
                await Commit();
                DispatchProcessSucceededEvent();
            }
            catch (Exception error)
            {
                CrashReporting.ReportError(error);
                DispatchProcessFailedEvent(error);
            }
        }

        async Task Commit()
        {
            var service = GetFieldService(300);

            // Only binary items whose file name is listed in Data.FileParts are uploaded; other
            // stored parts are ignored.
            var binaryItems = GetBinaryItems<APP_CaptureSiteWalkFilePart>().ToList();
            var fileNamesToSend = Data.FileParts.Select(filePart => filePart.FileName);

            await CalbedexUtil.RunConcurrently(
                binaryItems.Where(binaryItem => fileNamesToSend.Contains(binaryItem.PostObject.FileName))
                    .Select(binaryItem => (Func<Task>)(() => Task.Run(async () =>
                    {
                        var siteWalkFilePart = binaryItem.PostObject;
                        // Unless overriding, the server is asked whether a part with this name and
                        // the local file's byte length already exists, which lets an interrupted
                        // upload resume without resending finished parts.
                        if (!AuxiliaryData.OverrideFileParts)
                        {
                            using (var fileStream = File.OpenRead(binaryItem.LocalFilePath))
                            {
                                var filePartExists =
                                    await service.DoesCaptureSiteWalkFilePartExistAsync(Data.Guid,
                                        siteWalkFilePart.FileName, fileStream.Length);
                                if (filePartExists.Value == true) return;
                            }
                        }
                        // The whole part is read into memory just before upload, so only the parts
                        // currently in flight hold their bytes.
                        siteWalkFilePart.FilePart = File.ReadAllBytes(binaryItem.LocalFilePath);
                        await service.UploadCaptureSiteWalkFilePartAsync(Data.Guid, siteWalkFilePart);
                    })))
                    .ToList(),
                maxConcurrentTasks: 5,
                progressHandler: (progress) => OnProgressChanged(progress));

            // The site walk is committed only after every part task has finished, so the server
            // receives the commit with all parts in place.
            await service.CommitCaptureSiteWalk2Async(Data);
        }
    }

    public class CaptureSiteWalkAuxiliaryData
    {
        public string RecordingDuration { get; set; }
        /// <summary>
        /// When true, every matching part is re-uploaded without the existence check.
        /// </summary>
        public bool OverrideFileParts { get; set; }
        public List<string> RecordedFilePaths { get; set; }
    }
}
