/*
 * Keeps a crash-recovery copy of an in-progress capture on disk and restores it later. A lazily
 * created singleton routes the static Save, Get, Clear and HasData calls to a DataRecoveryBase
 * folder named "CaptureRecovery" plus the current user and project. Save runs on a background task
 * under the shared lock. It copies local photos into the Photos subfolder, keyed by Guid, and then
 * serializes a trimmed CaptureRecoveryDataContainer to Recovery.xml. Get deserializes that XML and
 * rewrites the photo list to point at the recovered copies, while Clear cancels a pending save and
 * deletes the folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;
using Field.Service;

namespace Field.Utilities {
    public class CaptureDataRecovery : DataRecoveryBase<CaptureRecoveryDataContainer>
    {
        private static CaptureDataRecovery _Instance;
        /// <summary>
        /// Created on first use under Lock. The folder path is recomputed from UserData on each
        /// access, so a user or project switch does not need a new instance.
        /// </summary>
        private static CaptureDataRecovery Instance
        {
            get
            {
                lock (Lock)
                {
                    return _Instance ?? (_Instance = new CaptureDataRecovery("CaptureRecovery"));
                }
            }
        }

        /// <summary>
        /// True only when both the recovery folder and its Recovery.xml exist, so a folder holding
        /// photos alone does not count.
        /// </summary>
        public static bool HasData => Instance.HasRecoveryData;

        private CaptureDataRecovery(string recoveryFolder) : base(recoveryFolder) {
        }

        /// <summary>
        /// Returns at once. The write runs on a background task, and its failures are reported
        /// through CrashReporting rather than thrown to the caller.
        /// </summary>
        public static void Save(APP_PostCaptureLocationPoint postLocationPoint, List<CapturePhotoFile> photos, bool savePhotos, CaptureTypeEnum captureType) {
            Instance.SaveCapture(postLocationPoint, photos, savePhotos, captureType);
        }

        public static CaptureRecoveryDataContainer Get() {
            return Instance.GetContainer();
        }

        public static void Clear() {
            Instance.ClearFolder();
        }

        private void SaveCapture(APP_PostCaptureLocationPoint postLocationPoint, List<CapturePhotoFile> photos, bool savePhotos, CaptureTypeEnum captureType) {
            // Cancels the metadata write of any pending save even when this call returns early on null.
            var ct = CreateCancellationToken();
            if (postLocationPoint == null) {
                return;
            }

            // The token is not passed to Task.Run, so the task starts even after cancellation;
            // cancellation is only observed at the check after the photo copy.
            Task.Run(() => {
                lock (Lock) {
                    CreateDirectory();
                    // A null photo list makes this constructor throw, which faults the task and
                    // reaches the error report below.
                    var dataContainer = new CaptureRecoveryDataContainer(postLocationPoint, photos, captureType);
                    if (savePhotos)
                    {
                        // Resolves to the private single-argument overload, which overwrites any
                        // existing copy with the same Guid.
                        Save(photos);
                    }
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    // The photos are copied before the XML is written, so the XML never lists a
                    // new photo whose local copy was not finished.
                    SaveRecoveryContainer(dataContainer);
                }
            }).ContinueWith(task => {
                CrashReporting.ReportError("Capture Recovery: Failed on save", task);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Returns null when the XML is missing or unreadable, and in that case the base class has
        /// already deleted the folder.
        /// </summary>
        public override CaptureRecoveryDataContainer GetContainer() {
            return Get(container => {
                SetPhotoData(container);
            });
        }

        /// <summary>
        /// Rebuilds the photo list after loading. A photo with a copy in the Photos folder gets a
        /// temporary 360 file made from that copy, used as both image and thumbnail. A photo
        /// without a copy is kept as stored, unless IsNew is set, in which case it is dropped.
        /// </summary>
        private static void SetPhotoData(CaptureRecoveryDataContainer captureRecoveryDataContainer) {
            var capturePhotoFiles = new List<CapturePhotoFile>();
            foreach (var capturePhotoFile in captureRecoveryDataContainer.CapturePhotoFiles) {
                var destination = System.IO.Path.Combine(Instance.DataRecoveryPhotoFolder, capturePhotoFile.Guid);
                if (System.IO.File.Exists(destination)) {
                    var path = Photo360.CreateTemporary360PhotoFile(destination);
                    capturePhotoFile.ImageURL = path;
                    capturePhotoFile.ThumbnailURL = path;
                    capturePhotoFiles.Add(capturePhotoFile);
                } else if (!capturePhotoFile.IsNew) {
                    capturePhotoFiles.Add(capturePhotoFile);
                }
            }
            captureRecoveryDataContainer.CapturePhotoFiles = capturePhotoFiles;
        }

        /// <summary>
        /// Remote photos are skipped. A failed copy throws and faults the whole save, so the XML is
        /// not written.
        /// </summary>
        private static void Save(IEnumerable<CapturePhotoFile> photos) {
            foreach (var photo in photos) {
                if (!photo.IsRemoteFile) {
                    var path = System.IO.Path.Combine(Instance.DataRecoveryPhotoFolder, photo.Guid);
                    System.IO.File.Copy(photo.ImageURL, path, true);
                }
            }
        }
    }

    /// <summary>
    /// Serialized shape of a capture recovery. The parameterless constructor satisfies
    /// DataRecoveryBase's new() constraint.
    /// </summary>
    public class CaptureRecoveryDataContainer {
        public List<CapturePhotoFile> CapturePhotoFiles { get; set; }
        public APP_PostCaptureLocationPoint PostLocationPoint { get; set; }
        public CaptureTypeEnum CaptureType;

        public CaptureRecoveryDataContainer() {
        }

        /// <summary>
        /// Stores fresh, reduced copies rather than references to the caller's objects.
        /// </summary>
        public CaptureRecoveryDataContainer(APP_PostCaptureLocationPoint postLocationPoint, List<CapturePhotoFile> capturePhotoFiles, CaptureTypeEnum captureType) {
            CopyPostCaptureLocationPointWithoutItems(postLocationPoint);
            CopyCapturePhotoFilesWithoutData(capturePhotoFiles);
            CaptureType = captureType;
        }

        /// <summary>
        /// Only Guid, ID, Location, LocationChanged and Name are copied. Every other member of the
        /// new point keeps its default and is not recovered.
        /// </summary>
        private void CopyPostCaptureLocationPointWithoutItems(APP_PostCaptureLocationPoint postLocationPoint) {
            PostLocationPoint = new APP_PostCaptureLocationPoint {
                Guid = postLocationPoint.Guid,
                ID = postLocationPoint.ID,
                Location = postLocationPoint.Location,
                LocationChanged = postLocationPoint.LocationChanged,
                Name = postLocationPoint.Name,
            };
        }

        /// <summary>
        /// Copies CreationDate, Guid, ID, the two URLs and Type for each photo. IsNew and
        /// IsRemoteFile are not assigned here.
        /// </summary>
        private void CopyCapturePhotoFilesWithoutData(List<CapturePhotoFile> capturePhotoFiles) {
            CapturePhotoFiles = capturePhotoFiles.Select(capturePhotoFile => new CapturePhotoFile {
                    CreationDate = capturePhotoFile.CreationDate,
                    Guid = capturePhotoFile.Guid,
                    ID = capturePhotoFile.ID,
                    ImageURL = capturePhotoFile.ImageURL,
                    ThumbnailURL = capturePhotoFile.ThumbnailURL,
                    Type = capturePhotoFile.Type
                })
                .ToList();
        }
    }
}
