/*
 * Keeps a recoverable copy of a daily log entry that is being edited, and rebuilds its attachments
 * on restore. The static Save, Get, HasData and Clear members forward to one lazily created
 * instance bound to the DailyLogRecovery folder. Saving runs on a background task under the shared
 * Lock. It clones the post task without its photos, turns each DocumentFile into a serializable
 * DailyLogAttachment, copies local edited images into the recovery photo folder under their Guid,
 * and writes the container. On restore, GetDocumentFiles turns the attachments back into
 * DocumentFiles, using a copied image file wherever one exists.
 */
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Models;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Common.Utilities.CrashReporting;
using static Field.Utilities.FieldUtilities;

namespace Field.Utilities
{
    public class DailyLogDataRecovery : DataRecoveryBase<DailyLogDataRecovery.DailyLogRecoveryDataContainer>
    {
        private static DailyLogDataRecovery _Instance;

        /// <summary>
        /// Created on first use under Lock, so concurrent first calls share one instance.
        /// </summary>
        private static DailyLogDataRecovery Instance
        {
            get
            {
                lock (Lock)
                {
                    return _Instance ?? (_Instance = new DailyLogDataRecovery("DailyLogRecovery"));
                }
            }
        }

        public static bool HasData => Instance.HasRecoveryData;

        public static void Save(APP_PostTask sourcePostTask, IEnumerable<DocumentFile> photos, APP_DailyLog log, bool savePhotoData, bool isDuplicated)
        {
            Instance.SaveDailyLog(sourcePostTask, photos, log, savePhotoData, isDuplicated);
        }

        public static DailyLogRecoveryDataContainer Get()
        {
            return Instance.GetContainer();
        }

        public static void Clear()
        {
            Instance.ClearFolder();
        }

        public class DailyLogRecoveryDataContainer : RecoveryDataContainerBase
        {
            public List<DailyLogAttachment> DailyLogAttachmentPhotos { get; set; }

            public APP_PostTask DailyLogPostTask { get; set; }

            public APP_DailyLog DailyLog { get; set; }

            public bool IsDuplicated { get; set; }

            public DailyLogRecoveryDataContainer() { }

            /// <summary>
            /// Converts every DocumentFile when the container is built; a null photos list throws
            /// here.
            /// </summary>
            public DailyLogRecoveryDataContainer(APP_PostTask dailyLogPostTask, List<DocumentFile> photos, APP_DailyLog log, bool isDuplicated)
            {
                DailyLogPostTask = dailyLogPostTask;
                DailyLogAttachmentPhotos = photos.Select(DailyLogAttachment.From).ToList();
                DailyLog = log;
                IsDuplicated = isDuplicated;
            }

            public override BimSelection GetLocation()
            {
                // Uses the first of the post task's Locations, or null when that list is null or
                // empty.
                return RecoverLocation(DailyLogPostTask.Locations?.FirstOrDefault());
            }

            public ObservableCollection<DocumentFile> GetDocumentFiles()
            {
                List <DocumentFile> files = DailyLogAttachmentPhotos.Select(DailyLogAttachment.ToDocumentFile).ToList();
                List<DocumentFile> verifiedFiles = new List<DocumentFile>();

                foreach (DocumentFile file in files)
                {
                    var filePath = Path.Combine(Instance.DataRecoveryPhotoFolder, file.Guid);

                    if (File.Exists(filePath))
                    {
                        byte[] imageData = File.ReadAllBytes(filePath);
                        PhotoFile photo = DependencyServiceFactory.PhotoUtil.CreatePhotoFile(imageData, FileType.Photo);
                        photo.Metadata = file.Metadata;
                        photo.Guid = file.Guid;

                        verifiedFiles.Add(photo);
                        continue;
                    }

                    verifiedFiles.Add(file);
                }

                return new ObservableCollection<DocumentFile>(verifiedFiles);
            }

            public class DailyLogAttachment
            {
                public PostTaskPhoto PostPhoto;

                public string Guid { get; set; }

                public string OriginalPath { get; set; }

                public string ThumbnailPath { get; set; }

                public string Caption { get; set; }

                public int CommentRevisionAttachmentID { get; set; }

                /// <summary>
                /// Stores the original path after RemoveAuthFromUrl; CommentRevisionAttachmentID is
                /// 0 unless Data is a DailyLogAttachmentData.
                /// </summary>
                public static DailyLogAttachment From(DocumentFile p)
                {
                    return new DailyLogAttachment()
                    {
                        Guid = p.Guid,
                        Caption = p.Caption,
                        OriginalPath = DataCache.Instance.RemoveAuthFromUrl(p.OriginalPath),
                        ThumbnailPath = p.ThumbnailPath,
                        PostPhoto = p.ToPostPhoto(),
                        CommentRevisionAttachmentID = (p.Data as DailyLogAttachmentData)?.CommentRevisionAttachmentID ?? 0
                    };
                }

                public static DocumentFile ToDocumentFile(DailyLogAttachment p)
                {
                    // Photos and drawings become editable PhotoFile objects that use the URL for
                    // both paths; every other file type becomes a plain, non-editable
                    // DocumentFile.
                    string url = GetURL(p.OriginalPath);
                    FileType fileType = p.OriginalPath.GetFileType();
                    bool editable = fileType == FileType.Photo || fileType == FileType.Drawing;

                    DocumentFile document = !editable
                        ? new DocumentFile()
                        {
                            OriginalPath = url
                        }
                        : (DocumentFile)new PhotoFile(url, url);

                    document.Caption = p.Caption;
                    // The revision id is wrapped back in DailyLogAttachmentData, so calling From
                    // on this document yields the same id again.
                    document.Data = new DailyLogAttachmentData(p.CommentRevisionAttachmentID);
                    document.Guid = p.Guid;
                    document.IsDeletable = true;
                    document.IsEditable = editable;
                    // Metadata stays null when the post photo has none.
                    document.Metadata = p.PostPhoto.Metadata?.Select(e => new KeyValuePair<string, string>(e.Key, e.Value)).ToList();
                    document.ThumbnailPath = p.ThumbnailPath;

                    return document;
                }
            }
        }

        private DailyLogDataRecovery(string recoveryFolder) : base(recoveryFolder) { }

        private void SaveDailyLog(APP_PostTask sourcePostTask, IEnumerable<DocumentFile> photos, APP_DailyLog log, bool savePhotoData, bool isDuplicated)
        {
            // The token is taken before any work; it is checked before copying photos and again
            // before writing the container.
            CancellationToken ct = CreateCancellationToken();

            // No save happens for a missing post task or one whose TypeID is 0.
            if (sourcePostTask == null || sourcePostTask.TypeID == 0)
            {
                return;
            }

            // Runs in the background under Lock; the photo sequence is enumerated inside the task,
            // and any fault goes to ReportError.
            Task.Run(() =>
            {
                lock (Lock)
                {
                    bool folderExists = CreateDirectory();

                    // clone the posttask to let the original file continue without changes
                    APP_PostTask postTask = Clone(sourcePostTask);

                    // We dont want to save the photos in this, and want to discard any postPhoto items that wont match.
                    postTask.Photos = null;

                    List<DocumentFile> docFiles = photos.ToList();

                    var data = new DailyLogRecoveryDataContainer(postTask, docFiles, log, isDuplicated);

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // && binds before ||, so photos are copied when savePhotoData is true, or when
                    // CreateDirectory returned true and there is at least one document.
                    if (savePhotoData || folderExists && docFiles.Any())
                    {
                        SavePhotos(docFiles);
                    }

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    SaveRecoveryContainer(data);
                }
            }, ct).ContinueWith(task => { ReportError("Data Recovery: Failed on save", task); }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Copies only the edited images of local PhotoFile documents, to a file named by the Guid
        /// that GetDocumentFiles later reads; file-store attachments and remote photos keep relying
        /// on their paths. A failed copy is not caught here, so it ends the task before the
        /// container is written and reaches the fault report.
        /// </summary>
        private void SavePhotos(IEnumerable<DocumentFile> photos)
        {
            foreach (DocumentFile document in photos)
            {
                if (document.Data is FileStoreAttachment)
                {
                    continue;
                }

                if (document is PhotoFile photo && !photo.IsRemoteFile)
                {
                    string destination = Path.Combine(Instance.DataRecoveryPhotoFolder, document.Guid);
                    CopyFileToDestination(photo.EditedImagePath, destination);
                }
            }
        }

        /// <summary>
        /// Deep copy by XML round trip, so clearing Photos leaves the caller's post task unchanged.
        /// </summary>
        private APP_PostTask Clone(APP_PostTask postTask)
        {
            string xml = new RalsaRo.Xml.Serializer().SerializeToString(postTask);
            return new RalsaRo.Xml.Serializer().Deserialize<APP_PostTask>(xml);
        }
    }
}
