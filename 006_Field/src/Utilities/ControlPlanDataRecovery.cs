/*
 * Keeps a crash-recovery copy of a control plan registration being edited, with its photos,
 * planned item and BIM location, and restores it later. A lazily created singleton sends the
 * static calls to a DataRecoveryBase folder named "ControlPlanRecovery" plus the current user and
 * project. Save runs on a background task under the lock. It clones the registration without its
 * photos and turns the photos into serializable ControlPlanAttachment entries. It copies edited
 * photo images into the Photos subfolder when asked or when the folder is new, then writes
 * Recovery.xml. GetDocumentFiles and GetLocation turn the loaded container back into document
 * files and a BimSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using RalsaRo.Xml;
using Field.ModuleFileStore.Utilities;
using Field.Models;
using Field.Service;

namespace Field.Utilities {
    public class ControlPlanDataRecovery : DataRecoveryBase<ControlPlanDataRecovery.ControlPlanRecoveryDataContainer> {
        private static ControlPlanDataRecovery _Instance;
        /// <summary>
        /// Lock here is a static of DataRecoveryBase&lt;ControlPlanRecoveryDataContainer&gt;. That
        /// is a different object from the one the capture recovery locks, so the two kinds of save
        /// do not block each other.
        /// </summary>
        private static ControlPlanDataRecovery Instance {
            get {
                lock (Lock) {
                    return _Instance ?? (_Instance = new ControlPlanDataRecovery("ControlPlanRecovery"));
                }
            }
        }

        public static bool HasData => Instance.HasRecoveryData;

        private ControlPlanDataRecovery(string recoveryFolder) : base(recoveryFolder) {
        }

        /// <summary>
        /// Returns at once. Saving happens on a background task whose failures are reported, not
        /// thrown, and each call cancels any earlier save that has not yet written its XML.
        /// </summary>
        public static void Save(APP_PostControlPlanRegistration sourceControlPlan, IEnumerable<DocumentFile> controlPlanPhotos, PlannedItem plannedItem, BimSelection location, bool savePhotoData = false,
            bool isCreatedFromPlanned2D3DRegistration = false) {
            Instance.SaveControlplan(sourceControlPlan, controlPlanPhotos, plannedItem, location, savePhotoData, isCreatedFromPlanned2D3DRegistration);
        }

        public static ControlPlanRecoveryDataContainer Get() {
            return Instance.GetContainer();
        }

        public static void Clear() {
            Instance.ClearFolder();
        }

        private void SaveControlplan(APP_PostControlPlanRegistration sourceControlPlan, IEnumerable<DocumentFile> controlPlanPhotos, PlannedItem plannedItem, BimSelection location, bool savePhotoData = false,
            bool isCreatedFromPlanned2D3DRegistration = false) {
            var ct = CreateCancellationToken();
            // A registration without a checklist type (ChecklistTypeID 0) is not saved, but the
            // line above has still cancelled the earlier save.
            if (sourceControlPlan == null || sourceControlPlan.ChecklistTypeID == 0) {
                return;
            }

            // Because the token is passed here, a save cancelled before the task starts ends
            // Canceled rather than Faulted, so nothing is reported.
            Task.Run(() => {
                lock (Lock) {
                    var newFolder = CreateDirectory();
                    // The serialize-and-deserialize round trip yields a separate object, so
                    // clearing Photos below leaves the caller's registration untouched.
                    var postRegistration = Clone(sourceControlPlan);
                    postRegistration.Photos = null; //We do not transfer photos to postRegistration, since we save it as metadata
                    // Enumerated once here. A null sequence throws and faults the task.
                    var photos = controlPlanPhotos.ToList();
                    var dataContainer = new ControlPlanRecoveryDataContainer(postRegistration, photos, plannedItem, location, isCreatedFromPlanned2D3DRegistration);

                    if (ct.IsCancellationRequested) {
                        return;
                    }

                    // Photos are copied when asked, or when CreateDirectory has just made the
                    // folder, so the first save after a Clear stores any photos there are. Later
                    // saves without savePhotoData reuse the copies already on disk.
                    if (savePhotoData || newFolder) {
                        if (photos.Any()) {
                            SavePhotos(photos);
                        }
                    }

                    // A cancel that arrives while photos are being copied stops this save before
                    // it writes its XML, so a superseded save does not overwrite a newer one's
                    // file.
                    if (ct.IsCancellationRequested) {
                        return;
                    }

                    SaveRecoveryContainer(dataContainer);
                }
            }, ct).ContinueWith(task => {
                CrashReporting.ReportError("Controlplan Recovery: Failed on save", task);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Only PhotoFile entries are copied, from their EditedImagePath to a file named by the
        /// Guid. An error on one photo is swallowed, so the remaining photos and the XML are still
        /// written.
        /// </summary>
        private void SavePhotos(IEnumerable<DocumentFile> photos) {
            foreach (var photo in photos) {
                try {
                    if (!(photo is PhotoFile photoFile)) {
                        continue;
                    }

                    var destination = System.IO.Path.Combine(Instance.DataRecoveryPhotoFolder, photo.Guid);
                    CopyFileToDestination(photoFile.EditedImagePath, destination, true);
                }
                catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Deep copy by an XML round trip through the same Serializer used for Recovery.xml, so
        /// only what that serializer writes survives.
        /// </summary>
        private APP_PostControlPlanRegistration Clone(APP_PostControlPlanRegistration original) {
            var serialized = new Serializer().SerializeToString(original);
            return new Serializer().Deserialize<APP_PostControlPlanRegistration>(serialized);
        }

        /// <summary>
        /// Adds the control-plan fields to the location names kept by RecoveryDataContainerBase.
        /// </summary>
        public class ControlPlanRecoveryDataContainer : RecoveryDataContainerBase {
            [DataMember(IsRequired = false)] public List<ControlPlanAttachment> ControlPlanAttachmentPhotos { get; set; }
            public APP_PostControlPlanRegistration PostControlPlan { get; set; }
            [DataMember(IsRequired = false)] public PlannedItem PlannedItem { get; set; }
            [DataMember(IsRequired = false)] public bool IsCreatedFromPlanned2D3DRegistration { get; set; }

            public ControlPlanRecoveryDataContainer() {
            }

            /// <summary>
            /// The base constructor keeps only the names from location. The position itself comes
            /// back from PostControlPlan.Location in GetLocation.
            /// </summary>
            public ControlPlanRecoveryDataContainer(APP_PostControlPlanRegistration postControlPlan, List<DocumentFile> photos, PlannedItem plannedItem, BimSelection location, bool isCreatedFromPlanned2D3DRegistration)
                : base(location) {
                PostControlPlan = postControlPlan;
                ControlPlanAttachmentPhotos = photos.Select(ControlPlanAttachment.From).ToList();
                PlannedItem = plannedItem;
                IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3DRegistration;
            }

            /// <summary>
            /// Rebuilds the document files for the editor. An attachment with a copy in the Photos
            /// folder is re-created from those bytes. One without a copy is kept only if it is
            /// remote, and a file-store entry's OriginalPath is passed through GetURL again. A
            /// local attachment whose copy is gone is dropped, and a missing attachment list gives
            /// an empty result.
            /// </summary>
            public List<DocumentFile> GetDocumentFiles() {
                var controlPlanFiles = ControlPlanAttachmentPhotos?.Select(ControlPlanAttachment.ToDocumentFile).ToList();
                var documentFiles = new List<DocumentFile>();
                controlPlanFiles ??= new List<DocumentFile>();

                foreach (var cpf in controlPlanFiles) {
                    var path = System.IO.Path.Combine(Instance.DataRecoveryPhotoFolder, cpf.Guid);
                    if (System.IO.File.Exists(path)) {
                        var bytes = System.IO.File.ReadAllBytes(path);
                        var photofile = DependencyServiceFactory.PhotoUtil.CreatePhotoFile(bytes);
                        //Add data from documentfile
                        photofile.Metadata = cpf.Metadata;
                        photofile.Guid = cpf.Guid; //guid is set in CreatePhotoFile has to be set again to the correct guid
                        documentFiles.Add(photofile);
                    }
                    else if (cpf.IsRemoteFile) {
                        if (cpf.IsFileStoreFile()) {
                            cpf.OriginalPath = FieldUtilities.GetURL(cpf.OriginalPath);
                        }

                        documentFiles.Add(cpf);
                    }
                }

                return documentFiles;
            }

            public override BimSelection GetLocation() {
                // Lays the names saved at Save time over the location rebuilt from the
                // registration's post location.
                return RecoverLocation(PostControlPlan.Location);
            }

            public class ControlPlanAttachment {
                public string Guid { get; set; }
                public string OriginalPath { get; set; }
                public string ThumbnailPath { get; set; }
                public string Caption { get; set; }

                public PostControlPlanImage PostPhoto; // Must be public for serialization to work

                public ControlPlanAttachment() {
                }

                public static ControlPlanAttachment From(DocumentFile p) {
                    return new ControlPlanAttachment {
                        Guid = p.Guid,
                        Caption = p.Caption,
                        OriginalPath = DataCache.Instance.RemoveAuthFromUrl(p.OriginalPath),
                        ThumbnailPath = p.ThumbnailPath,
                        PostPhoto = p.ToPostImage()
                    };
                }

                /// <summary>
                /// An attachment counts as file-store when its PostPhoto has an AreaFileRevisionID
                /// or an UploadID, and then it gets the gray file-store overlay. It is marked
                /// editable only when OriginalPath is not a valid URL, and its metadata is copied
                /// into a new list of pairs.
                /// </summary>
                public static DocumentFile ToDocumentFile(ControlPlanAttachment p) {
                    var isFileStore = p.PostPhoto.AreaFileRevisionID.HasValue || p.PostPhoto.UploadID.HasValue;
                    return new DocumentFile {
                        Caption = p.Caption,
                        Data = FileStoreAttachment.From(p.PostPhoto.AreaFileRevisionID, p.PostPhoto.UploadID),
                        Guid = p.Guid,
                        IsEditable = !UrlUtilities.IsValidUrl(p.OriginalPath),
                        Metadata = p.PostPhoto.Metadata?.Select(e => new KeyValuePair<string, string>(e.Key, e.Value)).ToList(),
                        OriginalPath = FieldUtilities.GetURL(p.OriginalPath),
                        ThumbnailPath = p.ThumbnailPath,
                        OverlayImage = isFileStore ? "FileStoreGray.png" : null
                    };
                }
            }
        }
    }
}
