/*
 * Queues a task registration so it can be sent later. The constructor copies IDs, flags, the title
 * and the first location from an APP_PostTask. It also packs the planned item, inspection point
 * and photo descriptors into TaskAuxiliaryData. Process branches on the task's SaveAsDraft flag:
 * drafts go through SaveDraft, otherwise photos that still hold bytes are uploaded and then
 * CommitTask sends the task. Outcomes reach callers only through the success and failure events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Models;
using Field.Service;
using Xamarin.Essentials;
using System.Linq;
using Common.Services;
using Common.Utilities;
using Common.Resources.Translator;
using System.Threading.Tasks;
using Field.Services;
using Field.Utilities;

namespace Field.Caching.Synchronization
{
    public class TaskAction : FieldSyncAction<APP_PostTask, TaskAuxiliaryData>
    {
        public string DraftGuid { get; set; }

        public string IdentificationField { get; set; }

        public bool IsDraft { get; set; }

        public string Title { get; set; }

        public int TypeID { get; set; }

        public bool LocationChanged { get; set; }

        public bool ArchiveAssociatedObservations { get; set; }

        public int? LinkedTaskID { get; set; }

        public string ChecklistGuid { get; set; }

        public string ChecklistItemKey { get; set; }

        public int InspectionPlanItemID { get; set; }

        public string PlannedID { get; set; }

        public bool IsDailyLog { get; set; }
        
        public bool IsControlPlanTask { get; set; }

        public bool IsSendChecklist { get; set; }

        /// <summary>
        /// Not stored in the SQLite row, so an action read back from storage has it null; only
        /// CommitTask sets it, and only for the current project.
        /// </summary>
        [SQLite.Ignore]
        public TaskCompactItem ActionResultItem { get; set; }
        
#region Required Properties
        /// <summary>
        /// Example: a draft gives "TaskAction (Draft)" and a non-draft gives "TaskAction".
        /// </summary>
        public override string ActionName => "TaskAction" + (IsDraft ? " (Draft)" : "");

        public override string ProcessingMessage
        {
            get
            {
                // A nonzero SoldUnitID takes priority over the draft flag, so a draft with a sold
                // unit still gets the issue message.
                if (SoldUnitID != 0)
                    return L.T("This issue can be accessed once it has been sent.");
                return IsDraft ? L.T("This draft can be accessed once it has been sent.") : L.T("This task can be accessed once it has been sent.");
            }
        }
#endregion

#region Constructor
        // For Deserialize 
        public TaskAction()
        {

        }

        /// <summary>
        /// A null SoldUnitID becomes 0, which ProcessingMessage reads as no sold unit. IsDraft
        /// mirrors SaveAsDraft only at construction, while Process reads Data.SaveAsDraft again.
        /// </summary>
        public TaskAction(
            APP_PostTask task,
            string identificationField,
            List<string> zones,
            PlannedItem plannedItem,
            APP_ControlPlanItem inspectionPoint,
            bool isControlPlanTask,
            bool isSendChecklist,
            ObservableCollection<DocumentFile> photos = null)
        {
            Data = task;
            ObjectID = task.TaskID;
            ObjectGuid = task.Guid;
            DraftGuid = task.DraftGuid;
            IsDraft = task.SaveAsDraft;
            ProjectID = task.ProjectID;
            SoldUnitID = task.SoldUnitID ?? 0;
            IdentificationField = identificationField;
            // Example: a null or "   " title falls back to identificationField.
            Title = string.IsNullOrWhiteSpace(task.Title) ? IdentificationField : task.Title;
            TypeID = task.TypeID;
            ArchiveAssociatedObservations = task.ArchiveAssociatedObservations;
            LinkedTaskID = task.LinkToTaskID;
            ChecklistGuid = task.ChecklistGuid;
            ChecklistItemKey = task.ChecklistDataClassItemID;
            InspectionPlanItemID = task.InspectionPlanItemID;
            PlannedID = plannedItem?.ID;
            IsDailyLog = task.IsDailyLog;
            IsControlPlanTask = isControlPlanTask;
            IsSendChecklist = isSendChecklist;

            // Only the first location is kept; with an empty or null Locations list, null goes to
            // SetLocation along with zones.
            APP_PostLocation location = task.Locations?.FirstOrDefault();
            SetLocation(location, zones);

            AuxiliaryData = new TaskAuxiliaryData
            {
                PlannedItem = plannedItem,
                InspectionPoint = inspectionPoint,
                Photos = GetPhotoAuxiliaryData(photos)
            };
        }

        /// <summary>
        /// A null collection gives null and an empty one an empty list. AreaFileRevisionID is
        /// filled only when the photo's Data is a FileStoreAttachment; otherwise it stays null.
        /// </summary>
        List<TaskOutboxPhoto> GetPhotoAuxiliaryData(ObservableCollection<DocumentFile> photos) 
        {
            if (photos == null)
                return null;

            return photos.Select(photo =>
            {
                var data = new TaskOutboxPhoto()
                {
                    DownloadUrl = photo.OriginalPath,
                    ThumbnailUrl = photo.ThumbnailPath,
                    Caption = photo.Caption,
                    AreaFileRevisionID = (photo.Data as ModuleFileStore.Utilities.FileStoreAttachment)?.AreaFileRevisionID
                };
                return data;
            }).ToList();
        }
#endregion

#region Abstract Methods
        /// <summary>
        /// Because this is async void, callers can neither await it nor see its exceptions, so
        /// every failure inside is caught here and becomes the failed event.
        /// </summary>
        public override async void Process()
        {
            try
            {
                var service = WS.GetFieldService(Auth, Data.ProjectID, SoldUnitID, 180);

                if (Data.SaveAsDraft)
                {
                    await SaveDraft(service, Data);
                }
                else
                {
                    // Upload unstaged attachments.
                    var unstagedAttachments = from x in Data.Photos
                                                    where    !x.AreaFileRevisionID.HasValue &&
                                                             x.Data?.Any() == true
                                                    select x;

                    // Uploads only photos with no AreaFileRevisionID and non-empty bytes; the
                    // query is deferred, so it runs when CommitAttachments enumerates it.
                    await CommitAttachments(
                        service, 
                        unstagedAttachments, 
                        p => p.Data, 
                        p => p.Extension, 
                        (p, binaryStoreGuid) => {
                            // Clearing Data after storing the GUID drops the bytes from the queued
                            // task. It also makes the filter above skip this photo if the action
                            // runs again.
                            p.BinaryStoreGuid = binaryStoreGuid;
                            p.Data = null;
                        }
                        );

                    // Runs after the uploads, so the task goes out with each uploaded photo's
                    // BinaryStoreGuid set.
                    await CommitTask(service, Data);
                }

                DispatchProcessSucceededEvent();

                CalbedexUtil.AppRater.RegistrationSent();
            }
            catch (Exception ex)
            {
                DispatchProcessFailedEvent(ex);
            }
        }

        /// <summary>
        /// The parameter Data hides the Data property. When response.Value is null, no cache is
        /// updated and null is returned, but a non-empty DraftGuid still deletes the local draft.
        /// </summary>
        async Task<TaskCompactItem> CommitTask(FieldServiceMobileClient service, APP_PostTask Data) 
        {
            var response = await service.CommitTask5Async(Data);
            var val = response.Value;

            await Task.Run(async () => {
                    
                // Delete the draft if we are sending a new task
                if (!string.IsNullOrEmpty(Data.DraftGuid))
                    await ProjectCache.Instance.DraftList.DeleteDraft(Data.DraftGuid);

                var item = val?.Item;
                var report = val?.Report;
                var task = val?.Task2;
                var sendChecklistTask = val?.SendChecklist2;

                // Update task in list and report cache
                if (item != null && Data.ProjectID == WS.ProjectID)
                {
                    // Caches and ActionResultItem change only when an item came back and the
                    // task's project equals WS.ProjectID; tasks for other projects leave them
                    // untouched.
                    var projCache = ProjectCache.Instance.GetTaskListCache(Data.ProjectID);

                    // Update cache
                    projCache.UpdateItem(item);
                    
                    // The report is saved together with the returned task and send-checklist data,
                    // and only when the response includes a report.
                    if (report != null)
                        ProjectCache.Instance.GetTaskCache(Data.ProjectID).SaveReport(item.TaskID, report, task, sendChecklistTask);

                    ActionResultItem = item;
                }
            });

            return val?.Item;
        }

        /// <summary>
        /// Stores the draft returned by the service in the draft list, not the local Data.
        /// </summary>
        async static Task SaveDraft(FieldServiceMobileClient service, APP_PostTask Data) 
        {
            var draft = (await service.SaveDraft3Async(Data)).Value;
            await ProjectCache.Instance.DraftList.UpdateDraft(draft);
        }
#endregion
        
        /// <summary>
        /// Returns null unless IsControlPlanTask is set; only PlannedItem is carried over, not
        /// InspectionPoint.
        /// </summary>
        public ControlPlanTaskContainer GetControlPlanTaskContainer()
        {
            if (!IsControlPlanTask)
                return null;
            
            return new ControlPlanTaskContainer()
            {
                PlannedItem = AuxiliaryData.PlannedItem,
            };
        }
    }

    /// <summary>
    /// Holds the extra data kept with a TaskAction: the planned item and inspection point passed to
    /// the constructor, and the photo descriptors built by GetPhotoAuxiliaryData. Photos is a field
    /// rather than a property.
    /// </summary>
    public class TaskAuxiliaryData
    {
        public TaskAuxiliaryData() { }

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public PlannedItem PlannedItem { get; set; }
        
        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public APP_ControlPlanItem InspectionPoint { get; set; }

        [System.Runtime.Serialization.DataMember(IsRequired = false)]
        public List<TaskOutboxPhoto> Photos;
    }

    /// <summary>
    /// Describes one photo by its paths and caption, not its bytes; AreaFileRevisionID is null for
    /// photos not backed by a file-store attachment.
    /// </summary>
    public class TaskOutboxPhoto
    {
        public string Caption { get; set; }

        public string ThumbnailUrl { get; set; }

        public string DownloadUrl { get; set; }
        #nullable enable
        public int? AreaFileRevisionID { get; set; }
        #nullable disable
    }
}
