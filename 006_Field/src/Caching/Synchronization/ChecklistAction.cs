/*
 * Holds an outbox action that sends a checklist to the server. The constructor copies the
 * checklist's post form, identifiers, location, current site user and photo previews into the
 * action so it can be stored and replayed later. On Process, Commit first uploads attachment bytes
 * and, for new annotated photos, their unannotated originals, replacing each payload with the
 * returned binary store guid. It then commits the checklist, keeps the returned summary in
 * ActionResultItem and writes it into the project's cached checklist list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Managers;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Field.Caching;
using Field.Models.Checklist;
using Field.OutboxWork;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;
using static Common.Utilities.L;
using String = System.String;

namespace Field.Caching.Synchronization
{
    public class ChecklistAction : FieldSyncAction<APP_PostChecklist, ChecklistAuxiliaryData>
    {
        public int TypeID { get; set; }

        public int? WorkPackageID { get; set; }

        public int? WorkFlowID { get; set; }

        public bool Closed { get; set; }

        public string Detail { get; set; }

        public string IdentificationField { get; set; }

        public string PlannedID { get; set; }

        public bool IsHoldPointsChecklist { get; set; }

        public int CreatedBySiteUserID { get; set; }

        public int ModifiedBySiteUserID { get; set; }

        public bool LocationChanged { get; set; }

        public int ControlPlanItemID { get; set; }

        public bool IsCreatedOn6_5OrLater { get; set; }

        public bool IsCreatedFromPlanned2D3DRegistration { get; set; }

        public override string ProcessingMessage => T("This checklist can be accessed once it has been sent.");

        /// <summary>
        /// Holds the resulting item after commiting. Used internally and not serialized. 
        /// </summary>
        [SQLite.Ignore]
        public ChecklistCompactItem ActionResultItem { get; set; }

        public ChecklistAction()
        {
        }

        /// <summary>
        /// Pulls the checklist and optional tasks, planned item and registration flag into the
        /// serializable action and its auxiliary data.
        /// </summary>
        public ChecklistAction(Models.Checklist.Checklist checklist, int projectID, bool isHoldPointsChecklist, List<ChecklistTask> checklistTasks = null,
            PlannedItem plannedItem = null, bool isCreatedFromPlanned2D3DRegistration = false)
        {
            var postChecklist = checklist.ToPost();
            this.Data = postChecklist;
            ObjectID = checklist.ID;
            ObjectGuid = checklist.Guid;
            TypeID = checklist.TypeIdentifier.TypeID;
            WorkPackageID = checklist.TypeIdentifier.WorkPackageID;
            WorkFlowID = checklist.TypeIdentifier.WorkFlowID;
            Closed = checklist.Closed;
            LocationChanged = checklist.LocationChanged;
            PlannedID = checklist.PlannedItem?.ID;
            ProjectID = projectID;
            IsHoldPointsChecklist = isHoldPointsChecklist;
            // A missing control plan item is stored as 0; GetIdentifier passes it back through
            // ZeroToNull when rebuilding the identifier.
            ControlPlanItemID = checklist.TypeIdentifier.ControlPlanItemID ?? 0;
            IsCreatedFromPlanned2D3DRegistration = isCreatedFromPlanned2D3DRegistration;

            var modifiedBySiteUserID = UserCache.Instance.ProjectItemCache.CurrentProject.SiteUserID;
            ModifiedBySiteUserID = modifiedBySiteUserID;
            // A checklist with ID 0 has not yet been saved on the server, so the current user is
            // recorded as its creator as well as its modifier.
            if (checklist.ID == 0) CreatedBySiteUserID = modifiedBySiteUserID;

            // Store location in data field before creating the checklist action
            this.SetLocation(postChecklist.Location, checklist.Location?.Zones);

            AuxiliaryData = new ChecklistAuxiliaryData()
            {
                ChecklistTasks = checklistTasks,
                ChecklistPhotos = GetChecklistOutboxPhotos(checklist),
                PlannedItem = plannedItem
            };
            IsCreatedOn6_5OrLater = true;
        }

        public override async void Process()
        {
            try
            {
                await Commit();
                DispatchProcessSucceededEvent();
                // The app rater is told about the send only after a successful commit; failures
                // skip it and are reported through the failed event.
                CalbedexUtil.AppRater.RegistrationSent();
            }
            catch (Exception error)
            {
                DispatchProcessFailedEvent(error);
            }
        }

        async Task Commit()
        {
            var service = GetFieldService(180);
            // Only live attachments carrying bytes are uploaded; deleted ones and those with empty
            // or null Data are left as they are.
            var attachmentItems = Data.Items.Where(x => x.DataTypeEnum == ChecklistItemDataTypeEnum.Attachment && !x.IsDeletedAttachment && x.Data?.Any() == true);

            // After each upload the item keeps just the binary store guid and drops its bytes, so
            // the checklist post sent below stays small.
            await CommitAttachments(service, attachmentItems, item => item.Data, item => item.Filetype, (item, binaryStoreGuid) =>
            {
                item.BinaryStoreGuid = binaryStoreGuid;
                item.Data = null;
            });

            // This call also clears DataWithoutAnnotations on every item that does not qualify, so
            // no unannotated copy reaches the checklist post unless it was uploaded here.
            var photoItemsWithAnnotations = GetPhotosWithoutAnnotations();

            await CommitAttachments(service, photoItemsWithAnnotations, item => item.DataWithoutAnnotations, item => item.Filetype, (item, binaryStoreGuid) =>
            {
                item.BinaryStoreGuidDataWithoutAnnotations = binaryStoreGuid;
                item.DataWithoutAnnotations = null;
            });

            // Runs last because the post must already hold the binary store guids set by both
            // attachment passes.
            var checklistResult = await service.CommitChecklist7Async(Data, IsHoldPointsChecklist);
            ActionResultItem = checklistResult.Value;

            // Update the cached checklist summary
            var cachedChecklistSummaries = ProjectCache.Instance.GetChecklistListCache(this.ProjectID);
            cachedChecklistSummaries.UpdateItem(ActionResultItem);
        }

        public ChecklistTypeIdentifier GetIdentifier()
        {
            return new ChecklistTypeIdentifier()
            {
                TypeID = this.TypeID,
                WorkPackageID = this.WorkPackageID,
                WorkFlowID = this.WorkFlowID,
                ControlPlanItemID = ((int?)this.ControlPlanItemID).ZeroToNull()
            };
        }

        /// <summary>
        /// Collects the guid, unannotated image path and preview value of each photo item, so the
        /// outbox can show and match photos without the full checklist.
        /// </summary>
        private static List<ChecklistOutboxPhoto> GetChecklistOutboxPhotos(Models.Checklist.Checklist checklist)
        {
            var checklistOutboxPhotos = new List<ChecklistOutboxPhoto>();

            foreach (var checklistItem in checklist.Items)
            {
                if (checklistItem.DataTypeEnum == ChecklistItemDataType.Photo)
                {
                    var photoChecklistItem = checklistItem.CastAsField();
                    checklistOutboxPhotos.Add(new ChecklistOutboxPhoto
                    {
                        Guid = photoChecklistItem.Guid,
                        ImagePathWithoutAnnotations = photoChecklistItem.ImagePathWithoutAnnotations,
                        PreviewValue = photoChecklistItem.PreviewValue,
                    });
                }
            }

            return checklistOutboxPhotos;
        }

        /// <summary>
        /// Modifies Posted Checklist
        /// Returns photos that have annotations and also needs its "original" data to be uploaded
        /// </summary>
        private IEnumerable<PostChecklistItem> GetPhotosWithoutAnnotations()
        {
            var photoItems = new List<PostChecklistItem>();

            foreach (var item in Data.Items)
            {
                // Only new items (ID 0) that have annotations and kept their original bytes need
                // the original uploaded; for example, an existing photo with ID 12 has its
                // DataWithoutAnnotations cleared instead.
                if (item.DataWithoutAnnotations != null && item.PhotoAnnotations?.Any() == true && item.ID == 0)
                {
                    photoItems.Add(item);
                }
                else item.DataWithoutAnnotations = null;
            }

            return photoItems;
        }
    }
}
