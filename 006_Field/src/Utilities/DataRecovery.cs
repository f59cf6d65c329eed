/*
 * Restores work the user had not saved before the app last closed. CheckRecoveryData runs on a
 * background task and looks at the recovery stores in a fixed order: task, daily log, checklist,
 * control plan, then capture. It offers only the first store that has data. The user answers a
 * Recover/Delete alert on the main thread; recovering opens the matching compose page modally,
 * seeded with the stored container, and deleting clears that store and logs an analytics event.
 * TaskDataRecovery is a lazily created single instance over DataRecoveryBase that writes a cloned
 * post task and copies of local photos into its "TaskRecovery" folder under a shared Lock, and
 * later rebuilds document files from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using RalsaRo.Xml;
using Field.ModuleFileStore.Utilities;
using Field.Models;
using Field.Service;
using Field.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities
{
    public static class DataRecovery
    {
        public static bool HasCheckedRecovery { get; set; }

        /// <summary>
        /// Only one kind of recovery is offered per call, because the branches are an else-if
        /// chain. For example, if both a task and a checklist are stored, only the task is offered,
        /// and the checklist stays stored until a later call finds no task data.
        /// </summary>
        public static async Task CheckRecoveryData()
        {
            // The store checks and reads run on the thread pool. Every alert and page push is
            // marshalled back through MainThread, because UI work must run on the main thread.
            await Task.Run(async () =>
            {
                if (TaskDataRecovery.HasData)
                {
                    var data = TaskDataRecovery.Get();

                    // A null container ends the check without prompting and without clearing, so
                    // the stored data is left in place.
                    if (data == null)
                        return;

                    // The awaited alert returns true for "Recover" and false for "Delete data",
                    // and that value picks the branch.
                    if (await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        return await RecoveryDisplayAlert(L.T("Do you want to recover your task?"), L.T("You have an unsaved task from the last time you used the app. Data will be lost if you do not recover it."));
                    }))
                    {
                        await RecoverTask(data);
                    }
                    else
                    {
                        DeleteDataTask();
                    }
                }
                else if (DailyLogDataRecovery.HasData)
                {
                    var data = DailyLogDataRecovery.Get();

                    if (data == null)
                        return;

                    if (await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        return await RecoveryDisplayAlert(L.T("Do you want to recover your daily log?"), L.T("You have an unsaved daily log from the last time you used the app. Data will be lost if you do not recover it."));
                    }))
                    {
                        await RecoverDailyLog(data);
                    }
                    else
                    {
                        DeleteDataDailyLog();
                    }
                }
                else if (ChecklistDataRecovery.HasData)
                {
                    var data = ChecklistDataRecovery.Get();

                    if (data == null)
                        return;

                    if (await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        return await RecoveryDisplayAlert(L.T("Do you want to recover your checklist?"), L.T("You have an unsaved checklist from the last time you used the app. Data will be lost if you do not recover it."));
                    }))
                    {
                        await RecoverChecklist(data);
                    }
                    else
                    {
                        DeleteDataChecklist();
                    }
                }
                else if (ControlPlanDataRecovery.HasData)
                {
                    var data = ControlPlanDataRecovery.Get();

                    if (data == null)
                        return;

                    if (await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        return await RecoveryDisplayAlert(L.T("Do you want to recover your registration?"), L.T("You have an unsaved registration from the last time you used the app. Data will be lost if you do not recover it."));
                    }))
                    {
                        await RecoverControlPlan(data);
                    }
                    else
                    {
                        DeleteDataControlPlan();
                    }
                }
                else if (CaptureDataRecovery.HasData)
                {
                    var captureContainer = CaptureDataRecovery.Get();

                    if (captureContainer == null)
                        return;

                    // If the capture type is neither Photo nor Image360, both strings stay empty
                    // and the alert is shown with an empty title and message.
                    var captureType = captureContainer.CaptureType;
                    string alertString = "";
                    string detailString = "";

                    if (captureType == CaptureTypeEnum.Photo)
                    {
                        alertString = L.T("Do you want to recover your photo album?");
                        detailString = L.T("You have an unsaved photo album from the last time you used the app. Data will be lost if you do not recover it.");
                    }
                    else if (captureType == CaptureTypeEnum.Image360)
                    {
                        alertString = L.T("Do you want to recover your 360 photos?");
                        detailString = L.T("You have unsaved 360 photos from the last time you used the app. Data will be lost if you do not recover it.");
                    }
                    if (await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        return await RecoveryDisplayAlert(alertString, detailString);
                    }))
                    {
                        await RecoverCapture(captureContainer, captureType);
                    }
                    else
                    {
                        // The capture type only selects the analytics label;
                        // CaptureDataRecovery.Clear is called the same way for every type.
                        DeleteDataCapture(captureType);
                    }
                }
            });
        }

        /// <summary>
        /// Turns the callback-based alert into an awaitable bool: each button completes the
        /// TaskCompletionSource, with the neutral button giving false and the positive button
        /// giving true. TrySetResult ignores any completion after the first, and the returned task
        /// stays pending until one of the button callbacks runs.
        /// </summary>
        private static async Task<bool> RecoveryDisplayAlert(string title, string message)
        {
            TaskCompletionSource<bool> dataRecoveryAlertTCS = new TaskCompletionSource<bool>();

            DependencyServiceFactory.AppUtils.DisplayAlert(title, message, new AlertButton(L.T("Delete data"), AlertButton.Type.Neutral, () =>
            {
                dataRecoveryAlertTCS.TrySetResult(false);
            }),
            new AlertButton(L.T("Recover"), AlertButton.Type.Positive, () =>
            {
                dataRecoveryAlertTCS.TrySetResult(true);
            }));

            return await dataRecoveryAlertTCS.Task;
        }

        /// <summary>
        /// Each delete helper first records which kind of data was discarded and then clears the
        /// matching store.
        /// </summary>
        private static void DeleteDataTask()
        {
            Analytics.TrackEvent("Recovery", "Delete recovery data", "Task");
            TaskDataRecovery.Clear();
        }

        private static void DeleteDataDailyLog()
        {
            Analytics.TrackEvent("Recovery", "Delete recovery data", "DailyLog");
            DailyLogDataRecovery.Clear();
        }

        private static void DeleteDataChecklist()
        {
            Analytics.TrackEvent("Recovery", "Delete recovery data", "Checklist");
            ChecklistDataRecovery.Clear();
        }

        private static void DeleteDataControlPlan()
        {
            Analytics.TrackEvent("Recovery", "Delete recovery data", "ControlPlan");
            ControlPlanDataRecovery.Clear();
        }

        private static void DeleteDataCapture(CaptureTypeEnum captureType)
        {
            Analytics.TrackEvent("Recovery", "Delete recovery data", captureType.ToAnalyticLabel());
            CaptureDataRecovery.Clear();
        }

        /// <summary>
        /// The current page is read before switching threads, and the compose page is pushed
        /// modally inside its own ExtendedNavigationPage. The task, daily log and capture paths
        /// call SetIsChanged on the new page; the checklist and control plan paths do not.
        /// </summary>
        private static async Task RecoverTask(TaskDataRecovery.TaskRecoveryDataContainer taskDataContainer)
        {
            Analytics.TrackEvent("Recovery", "Recover data", "Task");
            var currentPage = CalbedexUtil.GetCurrentPage();
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var postTaskPage = new ComposeTaskPage(taskDataContainer);
                postTaskPage.SetIsChanged();
                await currentPage.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(postTaskPage));
            });
        }

        /// <summary>
        /// Unlike the other recover methods, this one records no analytics event.
        /// </summary>
        private static async Task RecoverDailyLog(DailyLogDataRecovery.DailyLogRecoveryDataContainer dailyLogDataContainer)
        {
            var currentPage = CalbedexUtil.GetCurrentPage();
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var composeDailyLogPage = new ComposeDailyLogPage(dailyLogDataContainer);
                composeDailyLogPage.SetIsChanged();
                await currentPage.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composeDailyLogPage));
            });
        }
        
        private static async Task RecoverChecklist(ChecklistDataRecovery.ChecklistRecoveryDataContainer checklistContainer)
        {
            Analytics.TrackEvent("Recovery", "Recover data", "Checklist");
            var currentPage = CalbedexUtil.GetCurrentPage();
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var composeChecklistPage = new ComposeChecklistPage(checklistContainer);
                await currentPage.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composeChecklistPage));
            });
        }

        /// <summary>
        /// RecoverControlPlan and RecoverCapture are public, so they can also be called from
        /// outside CheckRecoveryData.
        /// </summary>
        public static async Task RecoverControlPlan(ControlPlanDataRecovery.ControlPlanRecoveryDataContainer controlPlanContainer)
        {
            Analytics.TrackEvent("Recovery", "Recover data", "ControlPlan");
            var currentPage = CalbedexUtil.GetCurrentPage();
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var composeControlPlanRegistrationPage = new ComposeControlPlanRegistrationPage(controlPlanContainer);
                await currentPage.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composeControlPlanRegistrationPage));
            });
        }

        /// <summary>
        /// The stored PostLocationPoint and photo file list are passed unchanged to the gallery
        /// page, together with the capture type chosen by the caller.
        /// </summary>
        public static async Task RecoverCapture(CaptureRecoveryDataContainer captureRecoveryDataContainer, CaptureTypeEnum captureType)
        {
            Analytics.TrackEvent("Recovery", "Recover data", captureType.ToAnalyticLabel());
            var currentPage = CalbedexUtil.GetCurrentPage();
            var capture = captureRecoveryDataContainer.PostLocationPoint;
            var capturePhotoFiles = captureRecoveryDataContainer.CapturePhotoFiles;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var captureGalleryPage = new CaptureGalleryPage(capture, captureType, capturePhotoFiles);
                captureGalleryPage.SetIsChanged();
                await currentPage.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(captureGalleryPage));
            });
        }
    }

    /// <summary>
    /// A static facade: HasData, Save, Get and Clear all delegate to one private instance, which is
    /// created on first use and bound to the "TaskRecovery" folder.
    /// </summary>
    public class TaskDataRecovery : DataRecoveryBase<TaskDataRecovery.TaskRecoveryDataContainer>
    {
        private static TaskDataRecovery _Instance;
        /// <summary>
        /// The instance is created inside the same Lock that SaveTask holds while writing.
        /// Concurrent first accesses therefore end up with a single instance.
        /// </summary>
        private static TaskDataRecovery Instance
        {
            get
            {
                lock (Lock)
                {
                    return _Instance ?? (_Instance = new TaskDataRecovery("TaskRecovery"));
                }
            }
        }

        public static bool HasData => Instance.HasRecoveryData;

        /// <summary>
        /// Returns before anything is written, because SaveTask queues the work on the thread pool.
        /// </summary>
        public static void Save(APP_PostTask sourcePostTask, IEnumerable<DocumentFile> photos, BimSelection location, bool savePhotoData, bool isControlPlanTask, PlannedItem plannedItem, APP_ControlPlanItem inspectionPoint, bool createdFromListItem)
        {
            Instance.SaveTask(sourcePostTask, photos, location, savePhotoData, isControlPlanTask, plannedItem, inspectionPoint, createdFromListItem);
        }

        public static TaskRecoveryDataContainer Get()
        {
            return Instance.GetContainer();
        }

        public static void Clear()
        {
            Instance.ClearFolder();
        }

        private TaskDataRecovery(string recoveryFolder) : base(recoveryFolder)
        {
        }
        
        private void SaveTask(APP_PostTask sourcePostTask, IEnumerable<DocumentFile> photos, BimSelection location, bool savePhotoData, bool isControlPlanTask, PlannedItem plannedItem, APP_ControlPlanItem inspectionPoint, bool createdFromListItem)
        {
            // The token is taken before the null check and is tested between the steps of the
            // background save. A cancelled save therefore stops before copying photos or before
            // writing the container.
            var ct = CreateCancellationToken();

            // A null task, or one whose TypeID is 0, is not saved at all, and any earlier recovery
            // data is left as it was.
            if (sourcePostTask == null || sourcePostTask.TypeID == 0)
                return;

            Task.Run(() =>
            {
                lock (Lock)
                {
                    // Photos are copied when the caller asks for it or when CreateDirectory
                    // returns true. For example, with savePhotoData false but a true result from
                    // CreateDirectory, the photos are still copied.
                    var directoryCreated = CreateDirectory();
                    // The serialization round trip gives a separate object, so nulling Photos on
                    // the next line does not touch the caller's post task. The photos are stored
                    // separately as TaskAttachment entries.
                    var postTask = Clone(sourcePostTask);
                    postTask.Photos = null;
                    // The photos are materialized once so the container and SavePhotos see the
                    // same list. A null sequence throws here, inside the task.
                    var imageList = photos.ToList();
                    var container = new TaskRecoveryDataContainer(postTask, imageList, location, isControlPlanTask, plannedItem, inspectionPoint, createdFromListItem);

                    if (ct.IsCancellationRequested)
                        return;

                    if ((savePhotoData || directoryCreated) && imageList.Any())
                        SavePhotos(imageList);

                    if (ct.IsCancellationRequested)
                        return;

                    SaveRecoveryContainer(container);
                }
            }, ct).ContinueWith(task =>
            {
                CrashReporting.ReportError("Data Recovery: Failed on save", task);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Only PhotoFile entries without a FileStoreAttachment are copied, from their
        /// EditedImagePath into a file named by the photo's Guid. Entries with a
        /// FileStoreAttachment are skipped here; GetDocumentFiles keeps them by their stored path
        /// instead.
        /// </summary>
        private void SavePhotos(IEnumerable<DocumentFile> photos)
        {
            foreach (var photo in photos)
            {
                if (photo.Data is FileStoreAttachment)
                    continue;

                if (photo is PhotoFile photoFile)
                {
                    var outputPath = Path.Combine(Instance.DataRecoveryPhotoFolder, photo.Guid);
                    CopyFileToDestination(photoFile.EditedImagePath, outputPath);
                }
            }
        }

        private APP_PostTask Clone(APP_PostTask postTask)
        {
            var serialized = new Serializer().SerializeToString(postTask);
            var clone = new Serializer().Deserialize<APP_PostTask>(serialized);
            return clone;
        }

        /// <summary>
        /// The persisted form of an unsaved task. The later members are marked
        /// DataMember(IsRequired = false), which declares them optional when stored data is read
        /// back.
        /// </summary>
        public class TaskRecoveryDataContainer : RecoveryDataContainerBase
        {
            public List<TaskAttachment> TaskAttachmentPhotos { get; set; }
            public APP_PostTask Task { get; set; }
            [DataMember(IsRequired = false)]
            public APP_ControlPlanItem InspectionPoint { get; set; }
            [DataMember(IsRequired = false)]
            public bool IsControlPlanTask { get; set; }
            [DataMember(IsRequired = false)]
            public PlannedItem PlannedItem { get; set; }
            [DataMember(IsRequired = false)]
            public bool CreatedFromListItem { get; set; }
            public TaskRecoveryDataContainer() { }
            /// <summary>
            /// The live photos are converted to TaskAttachment snapshots, and the location goes to
            /// the base container.
            /// </summary>
            public TaskRecoveryDataContainer(APP_PostTask task, List<DocumentFile> photos, BimSelection location, bool isControlPlanTask, PlannedItem plannedItem, APP_ControlPlanItem inspectionPoint, bool createdFromListItem) : base(location)
            {
                Task = task;
                TaskAttachmentPhotos = photos.Select(TaskAttachment.From).ToList();
                IsControlPlanTask = isControlPlanTask;
                PlannedItem = plannedItem;
                InspectionPoint = inspectionPoint;
                CreatedFromListItem = createdFromListItem;
            }

            /// <summary>
            /// Builds the location from the task's first entry in Locations rather than from the
            /// location given to the constructor. A null or empty Locations passes null to
            /// RecoverLocation.
            /// </summary>
            public override BimSelection GetLocation()
            {
                return RecoverLocation(Task.Locations?.FirstOrDefault());
            }

            /// <summary>
            /// Rebuilds the attachment list. An attachment with a copied file under its Guid
            /// becomes a new photo file made from those bytes, keeping the original metadata and
            /// Guid. Otherwise, an attachment with a FileStoreAttachment is kept with its path
            /// resolved again through GetURL. Anything else is dropped. For example, a local photo
            /// with a copy, a server image, and a local photo whose copy is missing give back two
            /// documents.
            /// </summary>
            public ObservableCollection<DocumentFile> GetDocumentFiles()
            {
                var documents = TaskAttachmentPhotos.Select(TaskAttachment.ToDocumentFile).ToList();
                var docsToKeep = new List<DocumentFile>();

                foreach(var doc in documents)
                {
                    var filePath = Path.Combine(Instance.DataRecoveryPhotoFolder, doc.Guid);

                    if (File.Exists(filePath))
                    {
                        var bytes = File.ReadAllBytes(filePath);
                        var photoFile = DependencyServiceFactory.PhotoUtil.CreatePhotoFile(bytes, FileType.Image);
                        photoFile.Metadata = doc.Metadata;
                        photoFile.Guid = doc.Guid;
                        docsToKeep.Add(photoFile);
                    }
                    else if (doc.Data is FileStoreAttachment)
                    {
                        doc.OriginalPath = FieldUtilities.GetURL(doc.OriginalPath);
                        docsToKeep.Add(doc);
                    }
                }

                return new ObservableCollection<DocumentFile>(docsToKeep);
            }

            /// <summary>
            /// Returns null for ordinary tasks. For control plan tasks only PlannedItem is carried
            /// over; InspectionPoint is not included.
            /// </summary>
            public ControlPlanTaskContainer GetControlPlanTaskContainer()
            {
                if (!IsControlPlanTask)
                    return null;

                return new ControlPlanTaskContainer { PlannedItem = PlannedItem };
            }

            /// <summary>
            /// A serializable snapshot of one DocumentFile, holding its identity, caption, paths
            /// and the post-photo form produced by ToPostPhoto.
            /// </summary>
            public class TaskAttachment
            {
                public PostTaskPhoto PostPhoto;
                public string Guid { get; set; }
                public string OriginalPath { get; set; }
                public string ThumbnailPath { get; set; }
                public string Caption { get; set; }

                public TaskAttachment() { }

                public static TaskAttachment From(DocumentFile p)
                {
                    return new TaskAttachment
                    {
                        Guid = p.Guid,
                        Caption = p.Caption,
                        OriginalPath = DataCache.Instance.RemoveAuthFromUrl(p.OriginalPath),
                        ThumbnailPath = p.ThumbnailPath,
                        PostPhoto = p.ToPostPhoto()
                    };
                }

                /// <summary>
                /// An attachment counts as a server image when either AreaFileRevisionID or
                /// UploadID has a value. Such an image is not editable and gets the
                /// "FileStoreGray.png" overlay. For example, UploadID 5 with no AreaFileRevisionID
                /// gives IsEditable false with the overlay set. Metadata stays null when
                /// PostPhoto.Metadata is null.
                /// </summary>
                public static DocumentFile ToDocumentFile(TaskAttachment p)
                {
                    var hasServerImage = p.PostPhoto.AreaFileRevisionID.HasValue || p.PostPhoto.UploadID.HasValue;
                    var documentFile = new DocumentFile
                    {
                        Caption = p.Caption,
                        Data = FileStoreAttachment.From(p.PostPhoto.AreaFileRevisionID, p.PostPhoto.UploadID),
                        Guid = p.Guid,
                        IsDeletable = true,
                        IsEditable = !hasServerImage,
                        Metadata = p.PostPhoto.Metadata?.Select(e => new KeyValuePair<string, string>(e.Key, e.Value)).ToList(),
                        OriginalPath = FieldUtilities.GetURL(p.OriginalPath),
                        ThumbnailPath = p.ThumbnailPath,
                        OverlayImage = hasServerImage ? "FileStoreGray.png" : null
                    };

                    return documentFile;
                }
            }
        }
    }
}
