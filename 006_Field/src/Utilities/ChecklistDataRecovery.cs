/*
 * Keeps a recoverable copy of a checklist that is being edited in a recovery folder, and restores
 * it later. Callers use the static Save, Get, HasData and Clear members, which forward to one
 * lazily created instance. A save runs on a background task under the shared Lock. It stores a
 * cloned post model whose photo items carry no data, copies local photo files next to it, and
 * writes the container last. Get reads the container back through the base class and refills each
 * local photo item's bytes from the copied files, dropping any item whose file is gone.
 */
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using static Common.Utilities.CrashReporting;

namespace Field.Utilities
{
    public class ChecklistDataRecovery : DataRecoveryBase<ChecklistDataRecovery.ChecklistRecoveryDataContainer>
    {
        /// <summary>
        /// Suffix added to a photo's Guid to name the copy of its unannotated original; Save writes
        /// and LoadPhotos reads under this same name, so both must keep using it.
        /// </summary>
        public static string ImageWithoutAnnotationsPostfix = "_without_annotations";

        private static ChecklistDataRecovery _Instance;

        /// <summary>
        /// Created on first use under Lock, so concurrent first calls share one instance bound to
        /// the ChecklistRecovery folder.
        /// </summary>
        private static ChecklistDataRecovery Instance
        {
            get
            {
                lock (Lock)
                {
                    return _Instance ?? (_Instance = new ChecklistDataRecovery("ChecklistRecovery"));
                }
            }
        }

        private ChecklistDataRecovery(string recoveryFolder) : base(recoveryFolder) { }

        public static bool HasData => Instance.HasRecoveryData;

        /// <summary>
        /// Returns before the work is finished, because SaveChecklist does the writing on a
        /// background task.
        /// </summary>
        public static void Save(Checklist sourceChecklist, ChecklistTypeIdentifier identifier, IEnumerable<ChecklistPhoto> checklistPhotos, List<ChecklistTask> tasks, BimSelection location, bool savePhotoData = false, bool isCreatedFromPlanned2D3DRegistration = false)
        {
            Instance.SaveChecklist(sourceChecklist, identifier, checklistPhotos, tasks, location, savePhotoData, isCreatedFromPlanned2D3DRegistration);
        }

        public static ChecklistRecoveryDataContainer Get()
        {
            return Instance.GetContainer();
        }

        public static void Clear()
        {
            Instance.ClearFolder();
        }

        /// <summary>
        /// Serialized record of one checklist save: the cloned post model, its tasks and type
        /// identifier, and the photo details needed to rebuild the editor.
        /// </summary>
        public class ChecklistRecoveryDataContainer : RecoveryDataContainerBase
        {
            public APP_PostChecklist Checklist { get; set; }

            public List<ChecklistTask> Tasks { get; set; }

            public ChecklistTypeIdentifier TypeIdentifier { get; set; }

            /// <summary>
            /// This member and the two below are marked as not required, so stored data lacking
            /// them is treated as optional under DataMember rules.
            /// </summary>
            [DataMember(IsRequired = false)]
            public PlannedItem PlannedItem { get; set; }

            [DataMember(IsRequired = false)]
            public List<ChecklistRecoveryPhoto> ChecklistRecoveryPhotos { get; set; }

            [DataMember(IsRequired = false)]
            public bool IsCreatedFromPlanned2D3DRegistration { get; set; }

            public ChecklistRecoveryDataContainer() { }

            public ChecklistRecoveryDataContainer(BimSelection location) : base(location) { }

            /// <summary>
            /// The location is read from the stored checklist's own Location through
            /// RecoverLocation.
            /// </summary>
            public override BimSelection GetLocation()
            {
                return RecoverLocation(Checklist.Location);
            }
        }

        /// <summary>
        /// Per-photo details kept beside the checklist: PreviewValue holds the thumbnail path, and
        /// ImagePathWithoutAnnotations is set only for remote photo files.
        /// </summary>
        public class ChecklistRecoveryPhoto
        {
            public string Guid { get; set; }

            public string ImagePathWithoutAnnotations { get; set; }

            public string PreviewValue { get; set; }
        }

        private void SaveChecklist(Checklist sourceChecklist, ChecklistTypeIdentifier identifier, IEnumerable<ChecklistPhoto> checklistPhotos, List<ChecklistTask> tasks, BimSelection location, bool savePhotoData = false, bool isCreatedFromPlanned2D3DRegistration = false)
        {
            // The token is taken before any work; the task checks it twice, so a cancelled save
            // stops either before copying photos or before writing the container.
            CancellationToken ct = CreateCancellationToken();

            APP_PostChecklist postCheckList = sourceChecklist.ToPost();

            // Nothing is saved when the checklist yields no post model or its TemplateID is 0.
            if (postCheckList == null || postCheckList.TemplateID == 0)
            {
                return;
            }

            // Materialised on the calling thread, so the background task works on its own list of
            // the photos it was given.
            List<ChecklistPhoto> photos = checklistPhotos?.ToList();

            // Runs off the calling thread; a fault is passed to ReportError by the OnlyOnFaulted
            // continuation.
            Task.Run(() =>
            {
                lock (Lock)
                {
                    bool folderExists = CreateDirectory();

                    // clone the checklist to let the original file continue with files on local device
                    APP_PostChecklist checklist = Clone(postCheckList);

                    if (photos != null)
                    {
                        // Photo items are replaced by data-less post items: every item whose Guid
                        // matches a photo's file Guid is removed, then the new items are appended,
                        // so items [A, P1, B] with photo P1 end as [A, B, P1].
                        var checkListPostItems = photos.Select(x => x.ToPostWithoutData()).ToList();
                        var removeGuids = photos.Select(x => x.DocumentFile.Guid);
                        checklist.Items.RemoveAll(x => removeGuids.Contains(x.Guid));

                        checklist.Items.AddRange(checkListPostItems);
                    }

                    var data = new ChecklistRecoveryDataContainer(location)
                    {
                        Checklist = checklist,
                        Tasks = tasks,
                        TypeIdentifier = identifier,
                        LocationChanged = sourceChecklist.LocationChanged,
                        PlannedItem = sourceChecklist.PlannedItem,
                        ChecklistRecoveryPhotos = GetChecklistRecoveryPhotos(photos),
                        IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3DRegistration
                    };

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // Photo files are copied only when a photo list was given and either
                    // savePhotoData is true or CreateDirectory returned true.
                    if ((savePhotoData || folderExists) && photos != null)
                    {
                        Save(photos);
                    }

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // The container is written after the photo copies.
                    SaveRecoveryContainer(data);
                }
            }, ct).ContinueWith(task => { ReportError("Checklist Recovery: Failed on save", task); }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public override ChecklistRecoveryDataContainer GetContainer()
        {
            // base.Get is handed a callback that fills photo bytes into the loaded checklist's
            // items before the container is returned.
            return base.Get(container =>
            {
                SetPhotoData(container.Checklist.Items);
            });
        }

        /// <summary>
        /// For each local photo file, copies the edited image to a file named by its Guid and the
        /// original to that name plus the suffix; remote files and non-photo documents are skipped.
        /// </summary>
        private void Save(IEnumerable<ChecklistPhoto> photos)
        {
            foreach (var photo in photos)
            {
                // Errors are swallowed per photo, so one failed copy does not stop the remaining
                // photos.
                try
                {
                    if (!(photo.DocumentFile is PhotoFile x) || x.IsRemoteFile)
                    {
                        continue;
                    }

                    string destination = Path.Combine(DataRecoveryPhotoFolder, photo.DocumentFile.Guid);
                    CopyFileToDestination(x.EditedImagePath, destination);
                    string destinationWithoutAnnotations = destination + ImageWithoutAnnotationsPostfix;
                    CopyFileToDestination(x.OriginalPath, destinationWithoutAnnotations);
                }
                catch (Exception)
                {
                    // NOOP We dont want to brake the saving of the checklist
                }
            }
        }

        private static void SetPhotoData(List<PostChecklistItem> items)
        {
            // Only attachment items whose Value is a local path are treated as recovered photos;
            // other items keep their Value as it is.
            var photos = items.Where(x => x.DataTypeEnum == ChecklistItemDataTypeEnum.Attachment && UrlUtilities.IsLocalPath(x.Value));
            LoadPhotos(items, photos);
        }

        private static void LoadPhotos(List<PostChecklistItem> items, IEnumerable<PostChecklistItem> photos)
        {
            // Missing items are collected and removed after the loop, because photos is a lazy
            // query over items and changing items while enumerating it would throw.
            List<PostChecklistItem> photosNotFound = new List<PostChecklistItem>();
            foreach (var photo in photos)
            {
                string destination = Path.Combine(Instance.DataRecoveryPhotoFolder, photo.Guid);
                var destinationWithoutAnnotations = destination + ImageWithoutAnnotationsPostfix;
                // The unannotated copy is looked up only when the annotated file exists.
                if (File.Exists(destination))
                {
                    byte[] imageData = File.ReadAllBytes(destination);
                    photo.Data = imageData;

                    if (File.Exists(destinationWithoutAnnotations))
                    {
                        byte[] imageDataWithoutAnnotations = File.ReadAllBytes(destinationWithoutAnnotations);
                        photo.DataWithoutAnnotations = imageDataWithoutAnnotations;
                    }
                }
                else
                {
                    photosNotFound.Add(photo);
                }
            }

            // Drops every item that shares a Guid with a photo whose file was missing, so no
            // restored attachment is left without data.
            items.RemoveAll(x => photosNotFound.Any(y => y.Guid == x.Guid));
        }

        /// <summary>
        /// Returns an empty list, not null, when no photos were given.
        /// </summary>
        private static List<ChecklistRecoveryPhoto> GetChecklistRecoveryPhotos(List<ChecklistPhoto> photos)
        {
            var checklistRecoveryPhotos = new List<ChecklistRecoveryPhoto>();
            if (photos == null)
            {
                return checklistRecoveryPhotos;
            }

            foreach (var photo in photos)
            {
                DocumentFile documentFile = photo.DocumentFile;
                var crPhoto = new ChecklistRecoveryPhoto
                {
                    Guid = documentFile.Guid,
                    PreviewValue = documentFile.ThumbnailPath
                };

                if (documentFile is PhotoFile photoFile && photoFile.IsRemoteFile)
                {
                    // Remote photos keep a URL to their original, passed through
                    // RemoveAuthFromUrl; local photos rely instead on the file copied under the
                    // suffix name.
                    crPhoto.ImagePathWithoutAnnotations = Common.Caching.DataCache.Instance.RemoveAuthFromUrl(photoFile.OriginalPath);
                }

                checklistRecoveryPhotos.Add(crPhoto);
            }

            return checklistRecoveryPhotos;
        }

        /// <summary>
        /// Deep copy by XML round trip, so replacing Items on the copy leaves the caller's post
        /// model unchanged.
        /// </summary>
        private APP_PostChecklist Clone(APP_PostChecklist original)
        {
            string xml = new RalsaRo.Xml.Serializer().SerializeToString(original);
            return new RalsaRo.Xml.Serializer().Deserialize<APP_PostChecklist>(xml);
        }
    }
}
