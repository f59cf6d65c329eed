/*
 * Static helpers that decide which kinds of registration the current project allows, turn a
 * registration mode into a description of what to create and then into the page that creates it,
 * run bulk operations over the outbox queues, and map task folders and check statuses to images,
 * colours and labels. Creating a registration runs from GetNewRegistrationPage(mode, selection)
 * through GetNewRegistrationType and its per-type helpers, then into the overload that takes that
 * description and picks a page. All of them read shared singleton state: the current project in
 * UserCache and the settings and configurations in ProjectCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views;
using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// Stateless helpers; every method reads the UserCache, ProjectCache and Outbox singletons
    /// directly, so results follow whatever project is currently loaded.
    /// </summary>
    static class RegistrationUtilities
    {
        /// <summary>
        /// Returns true if the current project allows the user to create at least one type of registration
        /// </summary>
        /// <returns></returns>
        public static bool CanCreateRegistrations()
        {
            // With no current project nothing can be created, so the method returns false.
            // Otherwise any one write permission or control-plan capability is enough.
            var projectItem = UserCache.Instance.ProjectItemCache.CurrentProject;
            return projectItem is null
                ? false 
                : projectItem.CanCreateTasks
                  || projectItem.CanCreateChecklists
                  || CanCreateControlPlans(ControlPlanTypeEnum.InspectionPlan)
                  || CanCreateControlPlans(ControlPlanTypeEnum.TestPlan)
                  || projectItem.Capture360AccessLevel == APP_CaptureAccessLevelEnum.WriteAccess
                  || projectItem.CapturePhotoAlbumAccessLevel == APP_CaptureAccessLevelEnum.WriteAccess
                  || projectItem.IsSoldUnitProject;
        }

        /// <summary>
        /// Checks if there are any control plans of the specified type that can create registrations
        /// </summary>
        /// <param name="type">The type of control plan to check</param>
        /// <returns>True if there are active control plans that can create registrations, false otherwise</returns>
        public static bool CanCreateControlPlans(ControlPlanTypeEnum type)
        {
            // The null-conditional call yields null when no control plan configuration is loaded,
            // and the next line turns that into false.
            var controlPlans = ProjectCache.Instance.ControlPlanConfiguration?.GetActiveControlPlans(type);
            if (controlPlans is null) return false;

            // One active plan of this type that allows registrations is enough; an empty list
            // gives false.
            return controlPlans.Any(plan => plan.CanCreateRegistrations);
        }

        public static void FireAllOutboxes(bool clearErrorsAndLocks = false)
        {
            // The call returns at once and the work runs on the thread pool, so callers get no
            // completion signal or result.
            _ = Task.Run(() =>
            {
                var outboxes = GetAllOutboxes();
                // Each outbox is fired in the order GetAllOutboxes lists them, and all of them get
                // the same clearErrorsAndLocks flag.
                outboxes.ForEach(x => x.Fire(clearErrorsAndLocks));
            });
        }

        public static void ResetAllActionStatuses()
        {
            _ = Task.Run(() =>
            {
                var outboxes = GetAllOutboxes();
                // Only the error status is reset, so actions in any other state keep their status.
                outboxes.ForEach(x => x.ResetAllActionStatuses(OutboxResetStatusType.ACTION_STATUS_ERROR));
            });
        }

        public static void UpdateAllActionAuths()
        {
            _ = Task.Run(() =>
            {
                var outboxes = GetAllOutboxes();
                // Runs in the background like the other bulk outbox operations, refreshing the
                // stored authorization on each queued action.
                outboxes.ForEach(x => x.UpdateAuth());
            });
        }

        public static List<IOutbox> GetAllOutboxes()
        {
            // Builds a new list of the six outbox singletons on each call. Any new action type
            // must be added here, or the bulk fire, reset and auth operations will skip it.
            return new List<IOutbox>() {
                Outbox<TaskAction>.Instance,
                Outbox<ChecklistAction>.Instance,
                Outbox<ControlPlanRegistrationAction>.Instance,
                Outbox<QuickFieldAction>.Instance,
                Outbox<CaptureAction>.Instance,
                Outbox<CaptureSiteWalkAction>.Instance
                };
        }

        public static int? GetUnifiedInboxCount(bool zeroToNull = true)
        {
            // Any missing link (no task folder tree, no folders, no Inbox folder) leaves the count
            // null instead of throwing.
            var curInboxCount = ProjectCache.Instance.TaskFolder?.Folders?.FirstOrDefault(x => x.FolderType == APP_TaskFolderTypeEnum.Inbox)?.Count;
            // With zeroToNull, a count of 0 becomes null so a badge can be hidden. Without it, 0
            // stays 0, but a missing Inbox folder still gives null.
            if ((curInboxCount ?? 0) == 0 && zeroToNull) curInboxCount = null;

            return curInboxCount;
        }

        public static int? GetTotalOutboxCount()
        {
            // Sums the project counts of five queues; the QuickFieldAction queue from
            // GetAllOutboxes is not part of this total.
            var taskCount = Outbox<TaskAction>.Instance.GetProjectCount();
            var checklistCount = Outbox<ChecklistAction>.Instance.GetProjectCount();
            var controlPlanRegistrationCount = Outbox<ControlPlanRegistrationAction>.Instance.GetProjectCount();
            var captureCount = Outbox<CaptureAction>.Instance.GetProjectCount();
            var captureSiteWalkCount = Outbox<CaptureSiteWalkAction>.Instance.GetProjectCount();
            var count = taskCount + checklistCount + controlPlanRegistrationCount + captureCount + captureSiteWalkCount;

            // A zero total returns null so callers can hide the badge. For example, 2 tasks and 1
            // checklist give 3, and all zeros give null.
            return count > 0 ? count : null;
        }

        public static List<SegmentedControlOption> GetSegmentedControlOptions(
            bool includeTasks, 
            bool includeForms, 
            bool includeCapture360Photo, 
            bool includeCapturePhotoAlbum, 
            bool includeTestPlans, 
            bool includeInspectionPlans, 
            bool includeCaptureSiteWalk)
        {
            // The includeCaptureSiteWalk flag is passed on as GetAllowedRegistrationModes'
            // includeCaptureVideoWalk parameter.
            var items = GetAllowedRegistrationModes(includeTasks, includeForms, includeCapture360Photo, includeCapturePhotoAlbum, includeTestPlans, includeInspectionPlans, includeCaptureSiteWalk);
            return GetSegmentedControlOptions(items);
        }

        public static List<SegmentedControlOption> GetSegmentedControlOptions(List<RegistrationModeItem> items)
        {
            // The option key is the enum name from Mode.ToString(), which ToRegistrationType maps
            // back to a mode. The label is the translated text from RegistrationModes.
            return items.Select(e => new SegmentedControlOption(e?.Mode.ToString(), e?.Label)).ToList();
        }

        public static List<RegistrationModeItem> GetAllowedRegistrationModes(
            bool includeTasks, 
            bool includeForms, 
            bool includeCapture360Photo, 
            bool includeCapturePhotoAlbum, 
            bool includeTestPlans, 
            bool includeInspectionPlans, 
            bool includeCaptureVideoWalk)
        {
            var allowedModes = new List<RegistrationModeItem>();

            // RegistrationModes has a fixed order (Task, Form, InspectionPlan, TestPlan,
            // CapturePhotos, CaptureSiteWalk), and the result keeps it because entries are only
            // skipped, never reordered.
            foreach (var m in RegistrationModes)
            {
                // A single Photos segment covers both 360 photos and photo albums, so either flag
                // includes it. Any mode not named here falls to the default arm and is always
                // included.
                var include = m?.Mode switch
                {
                    RegistrationMode.Task => includeTasks,
                    RegistrationMode.Form => includeForms,
                    RegistrationMode.InspectionPlan => includeInspectionPlans,
                    RegistrationMode.TestPlan => includeTestPlans,
                    RegistrationMode.CapturePhotos => includeCapture360Photo || includeCapturePhotoAlbum,
                    RegistrationMode.CaptureSiteWalk => includeCaptureVideoWalk,
                    _ => true,
                };

                if (!include) continue;

                allowedModes.Add(m);
            }

            return allowedModes;
        }

        /// <summary>
        /// The list is rebuilt on every read, so each label uses the current translation and the
        /// current SoldUnitID. A positive SoldUnitID makes the Task entry read "Issues" instead of
        /// "Tasks".
        /// </summary>
        static List<RegistrationModeItem> RegistrationModes
        {
            get
            {
                return new List<RegistrationModeItem>()
                {
                    new RegistrationModeItem(RegistrationMode.Task, UserData.SoldUnitID > 0 ? L.T("Issues") : L.T("Tasks")),
                    new RegistrationModeItem(RegistrationMode.Form, L.T("Forms")),
                    new RegistrationModeItem(RegistrationMode.InspectionPlan, L.T("Inspection plans")),
                    new RegistrationModeItem(RegistrationMode.TestPlan, L.T("Test plans")),
                    new RegistrationModeItem(RegistrationMode.CapturePhotos, L.T("Photos")),
                    new RegistrationModeItem(RegistrationMode.CaptureSiteWalk, L.T("SiteWalk")),
                };
            }
        }

        public static string ToString(RegistrationMode mode)
        {
            // Returns the translated label for a mode, or null when the mode is not in
            // RegistrationModes, for example None.
            return RegistrationModes.FirstOrDefault(e => e?.Mode == mode)?.Label;
        }

        public static RegistrationMode ToRegistrationType(this string type)
        {
            // Matches the string against each mode's enum name. "Form" gives
            // RegistrationMode.Form, while any unknown or null string gives RegistrationMode.None.
            return RegistrationModes.FirstOrDefault(e => e?.Mode.ToString() == type)?.Mode ?? RegistrationMode.None; ;
        }

        public static NewRegistrationInformation GetNewRegistrationType(RegistrationMode mode, bool hasLocation = false)
        {
            // Returns NewRegistrationInformation.None whenever the settings or permissions do not
            // allow a concrete registration. GetNewRegistrationPage then opens the generic compose
            // page for that case.
            switch (mode)
            {
                case RegistrationMode.Task:
                    return GetNewTaskType();
                case RegistrationMode.Form:
                    // The checklist filter's type identifier takes priority, and the general
                    // checklist type setting is used only when the filter has none.
                    var identifier = ProjectCache.Instance.Settings.ChecklistFilter.TypeIdentifier ?? ProjectCache.Instance.Settings.ChecklistTypeIdentifier;
                    return GetNewChecklistType(identifier, hasLocation);
                case RegistrationMode.InspectionPlan:
                    return GetNewControlPlanRegistrationType(ControlPlanTypeEnum.InspectionPlan, hasLocation);
                case RegistrationMode.TestPlan:
                    return GetNewControlPlanRegistrationType(ControlPlanTypeEnum.TestPlan, hasLocation);
                // Both capture modes use the CapturePhotoType setting, so the capture kind comes
                // from settings and not from the mode. SiteWalk mode with a Photo setting
                // therefore produces a photo-album registration.
                case RegistrationMode.CapturePhotos:
                case RegistrationMode.CaptureSiteWalk:
                    var captureType = ProjectCache.Instance.Settings.CapturePhotoType;
                    return GetNewCaptureType(captureType);
                default:
                    return NewRegistrationInformation.None;
            }
        }

        static NewRegistrationInformation GetNewCaptureType(CaptureTypeEnum? captureType)
        {
            // There are two gates before a type is chosen: a capture type must be set, and the
            // user must have write access to that kind of capture.
            if (captureType is null) return NewRegistrationInformation.None;

            var captureAccessLevel = CaptureUtilities.GetAccessLevel(captureType.Value);
            if (captureAccessLevel != APP_CaptureAccessLevelEnum.WriteAccess) return NewRegistrationInformation.None;

            // A capture type not handled below falls through to None.
            switch (captureType)
            {
                case CaptureTypeEnum.Image360:
                    return new NewRegistrationInformation() { Type = RegistrationType.Capture360, Name = L.T("360 photo") };
                case CaptureTypeEnum.Photo:
                    return new NewRegistrationInformation() { Type = RegistrationType.CapturePhotoAlbum, Name = L.T("Photo album") };
                case CaptureTypeEnum.SiteWalk:
                    return new NewRegistrationInformation() { Type = RegistrationType.CaptureSiteWalk, Name = L.T("SiteWalk") };
            }

            return NewRegistrationInformation.None;
        }

        static NewRegistrationInformation GetNewTaskType()
        {
            var templateId = ProjectCache.Instance.Settings.TaskTypeID;
            // The task type is taken from settings. If its template is not in the task
            // configuration, no registration type is returned.
            var taskTemplate = ProjectCache.Instance.TaskConfiguration.GetTemplate(templateId);
            if (taskTemplate is null) return NewRegistrationInformation.None;

            return new NewRegistrationInformation() { Type = RegistrationType.Task, Name = taskTemplate.Name, TaskTypeID = templateId };
        }

        static NewRegistrationInformation GetNewChecklistType(ChecklistTypeIdentifier identifier, bool hasLocation = false)
        {
            // A null identifier looks up type ID 0.
            var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(identifier?.TypeID ?? 0);
            // A linked template can only be created at a location, so it is refused when
            // hasLocation is false. A null template or a failed CanCreateNewChecklists check also
            // gives None.
            if (template is null || (
                template.IsLinked() && !hasLocation) ||
                !FieldChecklistUtilities.CanCreateNewChecklists(template, identifier))
            {
                return NewRegistrationInformation.None;
            }

            return new NewRegistrationInformation() { Type = RegistrationType.Checklist, Name = template.Name, TypeIdentifier = identifier };
        }

        static NewRegistrationInformation GetNewControlPlanRegistrationType(ControlPlanTypeEnum planType, bool hasLocation = false)
        {
            var settings = ProjectCache.Instance.Settings;
            var cache = ProjectCache.Instance.ControlPlanConfiguration;
            // The inspection plan and test plan filters are kept separately, and so are their item
            // ID lists below.
            var filter = planType == ControlPlanTypeEnum.InspectionPlan ? settings.InspectionPlanRegistrationFilter : settings.TestPlanRegistrationFilter;
            List<int> itemIDs;
            // When the registration filter has exactly one item, that item is used. Otherwise the
            // plain item list from settings is used.
            if (IsOneInspectionPointSelected(planType))
            {
                itemIDs = filter.ItemIDs;
            }
            else
            {
                itemIDs = planType == ControlPlanTypeEnum.InspectionPlan ? settings.InspectionPlanItemIDs : settings.TestPlanItemIDs;
            }
            // A registration is only prepared for exactly one item. For example, [42] gives 42,
            // while an empty list, a null list or [1, 2] give null and the method returns None.
            var itemId = itemIDs?.Count == 1 ? itemIDs.First() : (int?)null;
            if (itemId is not null)
            {
                // Only the plan and the item information are used here; the other two tuple parts
                // are discarded.
                var (plan, _, _, itemInfo) = cache.GetControlPlanInformationFromItem(itemId.Value);

                // The item must belong to the plan selected in the filter; an item from another
                // plan gives None.
                if (itemInfo is null || plan.ID != filter.PlanID) return NewRegistrationInformation.None;

                // An item with an attached checklist type becomes a checklist registration, so the
                // same template and location checks in GetNewChecklistType apply.
                if (itemInfo.AttachedChecklistTypeIdentifier != null)
                    return GetNewChecklistType(itemInfo.AttachedChecklistTypeIdentifier.Clone(), hasLocation);

                return new NewRegistrationInformation() { Type = RegistrationType.ControlPlanRegistration, Name = itemInfo.Subject, ControlPlanItemID = itemInfo.ID };
            }

            return NewRegistrationInformation.None;
        }

        private static bool IsOneInspectionPointSelected(ControlPlanTypeEnum planType)
        {
            var settings = ProjectCache.Instance.Settings;
            // A missing item list counts as 0, so the result is true only for exactly one selected
            // item.
            var itemIdsCount = planType == ControlPlanTypeEnum.InspectionPlan ? settings.InspectionPlanRegistrationFilter.ItemIDs?.Count() ?? 0 : settings.TestPlanRegistrationFilter.ItemIDs?.Count ?? 0;
            return itemIdsCount == 1;
        }

        public static List<CombinedCheckStatusEnum> GetDefaultCombinedCheckStatusFilter(ControlPlanTypeEnum planType)
        {
            // A new list is built on each call, so callers can change it without affecting later
            // defaults.
            var defaultCheckListFilter = new List<CombinedCheckStatusEnum>
            {
                CombinedCheckStatusEnum.Open,
                CombinedCheckStatusEnum.Closed,
                CombinedCheckStatusEnum.Planned
            };

            // if its a inspection plan we need to add discontinued to the default filter
            if (planType == ControlPlanTypeEnum.InspectionPlan)
            {
                defaultCheckListFilter.Add(CombinedCheckStatusEnum.Discontinued);
            }

            return defaultCheckListFilter;
        }

        public static async Task<Page> GetNewRegistrationPage(RegistrationMode mode, BimSelection selection = null)
        {
            // Sold-unit projects first check the submission window. Outside it the user sees an
            // alert and the caller gets null instead of a page.
            var isSoldUnitProject = UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject ?? false;
            if (isSoldUnitProject && !await CheckIfSoldUnitIssueSubmissionsActive())
                return null;

            var selectMode = mode;

            // A SiteWalk cannot start from a control plan item location. The mode becomes None, so
            // the flow ends at the empty compose page.
            if (selection?.LocationType == LocationType.ControlPlanItem && mode == RegistrationMode.CaptureSiteWalk)
                selectMode = RegistrationMode.None;

            // Only point and control plan item locations count as having a location, and that
            // decides whether linked checklist templates are allowed.
            var hasLocation = selection?.LocationType == LocationType.Point || selection?.LocationType == LocationType.ControlPlanItem;
            var info = GetNewRegistrationType(selectMode, hasLocation);

            return await GetNewRegistrationPage(selectMode, info, selection);
        }

        public static async Task<Page> GetNewRegistrationPage(RegistrationMode mode, NewRegistrationInformation info, BimSelection selection = null)
        {
            // Punchlist and sold-unit projects always open their own task compose page, whatever
            // mode and info were passed in; punchlist is checked first.
            var isPunchlistOCF = UserCache.Instance.ProjectItemCache.CurrentProject?.IsFieldPunchlist ?? false;
            if (isPunchlistOCF)
            {
                return TaskUtilities.GetPunchlistComposeTaskPage(selection);
            }

            var isSoldUnitProject = UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject ?? false;
            if (isSoldUnitProject)
            {
                return TaskUtilities.GetSoldUnitComposeTaskPage(selection);
            }

            // The page is chosen from info.Type. None opens the generic compose page for the
            // requested mode, and any other unlisted type returns null.
            switch (info.Type)
            {
                case RegistrationType.Task:
                    return GetNewTaskPage(info.TaskTypeID, selection, info.IsCreatedFromSiteWalk);
                case RegistrationType.Checklist:
                    return await GetNewChecklistPage(info.TypeIdentifier, selection);
                case RegistrationType.ControlPlanRegistration:
                    return await GetNewControlPlanRegistrationPage(info.ControlPlanItemID, selection);
                case RegistrationType.Capture360:
                    return await GetNewCapturePage(CaptureTypeEnum.Image360, selection);
                case RegistrationType.CapturePhotoAlbum:
                    return await GetNewCapturePage(CaptureTypeEnum.Photo, selection);
                case RegistrationType.CaptureSiteWalk:
                    return await GetNewCapturePage(CaptureTypeEnum.SiteWalk, selection);
                case RegistrationType.None:
                    return GetEmptyRegistrationPage(mode, selection);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The generic compose page gets the mode instead of a prepared registration, so the user
        /// picks the concrete type there.
        /// </summary>
        public static Page GetEmptyRegistrationPage(RegistrationMode mode, BimSelection selection = null)
        {
            return new ComposeTaskPage(mode, selection);
        }

        static Page GetNewTaskPage(int? typeID, BimSelection selection, bool isCreatedFromSiteWalk)
        {
            var task = TaskUtilities.CreateTask();
            // A missing task type ID is stored as 0 on the new task.
            task.TypeID = typeID ?? 0;
            return new ComposeTaskPage(task, selection, createdFromSiteWalk: isCreatedFromSiteWalk);
        }

        static async Task<Page> GetNewChecklistPage(ChecklistTypeIdentifier identifier, BimSelection selection)
        {
            // Without a checklist type, the generic compose page opens in Form mode.
            if (identifier is null) return GetEmptyRegistrationPage(RegistrationMode.Form, selection);

            // Whether a selection exists is passed as the location flag for the create check,
            // which also returns the checklist parameters and the alert text used on failure.
            var result = FieldChecklistUtilities.CanCreateChecklist(identifier.TypeID, selection != null);
            var checklist = result.Params;
            var success = result.CanCreate;
            var title = result.ErrorTitle;
            var message = result.ErrorMessage;

            if (success)
                return FieldChecklistUtilities.GetComposeChecklistPage(checklist, identifier, selection);

            // Show a message directly from here
            var page = CalbedexUtil.GetCurrentPage();
            // Choosing "Create a different type" opens the generic Form compose page, while Cancel
            // makes the method return null.
            bool choice = await page.DisplayAlert(title, message, L.T("Create a different type"), L.T("Cancel"));
            if (choice)
                return GetEmptyRegistrationPage(RegistrationMode.Form, selection);

            return null;
        }

        private static async Task<Page> GetNewControlPlanRegistrationPage(int? itemID, BimSelection selection)
        {
            // Without an item ID, the generic compose page opens with no preset mode.
            if (itemID is null) return GetEmptyRegistrationPage(RegistrationMode.None, selection);

            var itemIDs = new List<int> { itemID.Value }; // Should always be just 1

            var cache = ProjectCache.Instance.ControlPlanConfiguration;

            // Plan and plan type are read from the item; the plan's ID and the type's name are
            // copied into the new registration below.
            var (controlPlan, controlPlanType, _, _) = cache.GetControlPlanInformationFromItem(itemID.Value);

            // Returns two permission flags plus the alert title and message to show when neither
            // allows going on.
            var (canEditCompletedItems, creatable, title, message) = ControlPlanUtilities.CanEditControlPlanRegistration(itemIDs);

            // This mode is used only for the fallback page after the alert. A null plan or an
            // unmapped plan type gives None.
            var mode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(controlPlan?.PlanType) ?? RegistrationMode.None;

            // The alert appears only when the item can neither be newly registered nor edited.
            // Cancel falls through to the final return null.
            if (!creatable && !canEditCompletedItems)
            {
                var page = CalbedexUtil.GetCurrentPage();
                bool choice = await page.DisplayAlert(title, message, L.T("Create a different type"), L.T("Cancel"));
                if (choice)
                    return GetEmptyRegistrationPage(mode, selection);
            }
            else
            {
                // The registration holds exactly one item ID, with the plan ID and the plan type's
                // name taken from the item lookup above.
                var registration = new APP_PostControlPlanRegistration
                {
                    ItemIDs = itemIDs,
                    ControlPlanID = controlPlan.ID,
                    ControlPlanType = controlPlanType.Name
                };

                return new ComposeControlPlanRegistrationPage(registration, null, selection, null);
            }

            return null;
        }

        public static async Task<Page> GetNewCapturePage(CaptureTypeEnum captureType, BimSelection selection)
        {
            var captureAccessLevel = CaptureUtilities.GetAccessLevel(captureType);
            // Without write access for this capture type, no page is returned.
            if (captureAccessLevel != APP_CaptureAccessLevelEnum.WriteAccess) return null;

            switch (captureType)
            {
                case CaptureTypeEnum.Photo:
                    // A direct photo capture needs a selection that is not a control plan item,
                    // plus camera permission. In every other case the break below leads to the
                    // gallery page.
                    if (selection is not null && selection.LocationType != LocationType.ControlPlanItem)
                    {
                        var granted = await PermissionUtil.RequestCameraPermission();
                        if (granted)
                            return new AddCapturePhotosPage(selection);
                    }

                    break;
                case CaptureTypeEnum.SiteWalk:
                    // SiteWalk always opens its own page. Image360 and any other type go to the
                    // gallery page after the switch.
                    return new CaptureSiteWalkPage(selection);
            }

            return new CaptureGalleryPage(selection, captureType);
        }

        public static async Task<bool> CheckIfSoldUnitIssueSubmissionsActive()
        {
            var projectItem = UserCache.Instance.ProjectItemCache.CurrentProject;

            // Either bound may be null, which leaves that side of the window open. Both are
            // compared with the device's local time.
            if (projectItem.SoldUnitSubmissionsStartTime != null && DateTime.Now < projectItem.SoldUnitSubmissionsStartTime)
            {
                await CalbedexUtil.GetCurrentPage().DisplayAlert(L.T("It is not possible to report issues yet"), L.T("Contact your apartment administrator for more information"), L.T("OK"));
                return false;
            }

            if (projectItem.SoldUnitSubmissionsDeadline != null && DateTime.Now > projectItem.SoldUnitSubmissionsDeadline)
            {
                // Each failed check shows its own alert and is awaited before false is returned,
                // so callers can simply stop.
                await CalbedexUtil.GetCurrentPage().DisplayAlert(L.T("The deadline for reporting new issues has been exceeded"), 
                    L.T("Contact your apartment administrator for more information"), L.T("OK"));
                return false;
            }

            return true;
        }

        public static string FolderToImage(this APP_TaskFolderTypeEnum folder)
        {
            // Drafts is the default image for any folder type not listed below.
            string filename = "TaskDrafts.png";

            switch (folder)
            {
                case APP_TaskFolderTypeEnum.Inbox:
                    filename = "TaskUnifiedInbox.png";
                    break;
                case APP_TaskFolderTypeEnum.Closed:
                    filename = "TaskClosed.png";
                    break;
                case APP_TaskFolderTypeEnum.All:
                    filename = "TaskAll.png";
                    break;
            }

            return filename;
        }

        public static Color IconColor(this APP_TaskFolderTypeEnum folder)
        {
            switch (folder)
            {
                case APP_TaskFolderTypeEnum.Ongoing:
                    // The colour codes come from translation entries. A leading "0x" is rewritten
                    // to "#" so Color.FromHex can read it; for example, "0xFF8800" becomes
                    // "#FF8800".
                    return Color.FromHex(L.T("#ongoing").Replace("0x", "#"));
                case APP_TaskFolderTypeEnum.ApprovedFollowup:
                    return Color.FromHex(L.T("#approved followup").Replace("0x", "#"));
                case APP_TaskFolderTypeEnum.AwaitingApproval:
                    return Color.FromHex(L.T("#awaiting approval").Replace("0x", "#"));
            }

            // Folder types without a colour entry get a transparent icon tint.
            return Color.Transparent;
        }

        public static string FolderToImage(FolderFilterKindEnum? folder)
        {
            // This default is returned only for a null folder. Any non-null kind not listed gets
            // the drafts image from the default arm.
            string filename = "FolderNone.png";

            switch (folder)
            {
                case null:
                    return filename;
                case FolderFilterKindEnum.All:
                    return "TaskAll.png";
                case FolderFilterKindEnum.UnifiedInbox:
                    return "TaskUnifiedInbox.png";
                case FolderFilterKindEnum.UnifiedClosed:
                    return "TaskClosed.png";
                default:
                    return "TaskDrafts.png";
            }
        }

        public static Color IconColor(FolderFilterKindEnum? folder)
        {
            // The empty string marks that no colour applies; it is tested after the switch to
            // return Transparent.
            string colorCode = "";

            switch (folder)
            {
                case FolderFilterKindEnum.Inbox:
                    colorCode = L.T("#inbox");
                    break;
                case FolderFilterKindEnum.Ongoing:
                    colorCode = L.T("#ongoing");
                    break;
                case FolderFilterKindEnum.Rejected:
                    colorCode = L.T("#rejected");
                    break;
                case FolderFilterKindEnum.AwaitingApproval:
                    colorCode = L.T("#awaiting approval");
                    break;
                case FolderFilterKindEnum.Completed:
                // Completed and AnswerRequired share the same colour entry.
                case FolderFilterKindEnum.AnswerRequired:
                    colorCode = L.T("#completed");
                    break;
                case FolderFilterKindEnum.ApprovedFollowup:
                        colorCode = L.T("#approved followup");
                        break;
                case FolderFilterKindEnum.Approved:
                    colorCode = L.T("#approved");
                    break;
                case FolderFilterKindEnum.Discontinued:
                    colorCode = L.T("#discontinued");
                    break;
                case FolderFilterKindEnum.RejectedClosedRfi:
                    colorCode = L.T("#RejectedClosedRfi");
                    break;
                case FolderFilterKindEnum.Archived:
                    colorCode = L.T("#archived");
                    break;
            }


            // Unlisted kinds, including null, leave the code empty and get a transparent tint.
            // Otherwise the same "0x" to "#" rewrite as the other IconColor overload applies.
            if (colorCode == "")
                return Color.Transparent;
            var color = colorCode.Replace("0x", "#");
            return Color.FromHex(color);
        }

        public static Color IconColor(CombinedCheckStatusEnum status)
        {
            // Only Discontinued takes its colour from a translation entry; the other statuses use
            // fixed app colours.
            switch (status)
            {
                case CombinedCheckStatusEnum.Discontinued:
                    return Color.FromHex(L.T("#discontinued").Replace("0x", "#"));
                case CombinedCheckStatusEnum.Open:
                    return CalbedexColors.Orange;
                case CombinedCheckStatusEnum.Planned:
                    return CalbedexColors.GrayLighter;
                case CombinedCheckStatusEnum.Closed:
                    return CalbedexColors.Green;
            }

            // Any status not listed gets the platform default colour.
            return Color.Default;
        }

        public static string CombinedCheckToStringWithIncludeText(CombinedCheckStatusEnum status)
        {
            // These are "Include …" labels for filter options, unlike CombinedCheckStatusToString.
            // Any status not listed gives an empty string.
            switch (status)
            {
                case CombinedCheckStatusEnum.Discontinued:
                    return L.T("Discontinued (plural)", "Discontinued");
                case CombinedCheckStatusEnum.Open:
                    return L.T("Include started (checklists)", "Include started");
                case CombinedCheckStatusEnum.Planned:
                    return L.T("Include planned (checklists)", "Include planned");
                case CombinedCheckStatusEnum.Closed:
                    return L.T("Include completed (checklists)", "Include completed");
                default:
                    return "";

            }
        }
        public static string CombinedCheckStatusToString(CombinedCheckStatusEnum status)
        {
            // Plain status names; any status not listed gives an empty string.
            switch (status)
            {
                case CombinedCheckStatusEnum.Closed:
                    return L.T("Completed (pl)", "Completed");
                case CombinedCheckStatusEnum.Open:
                    return L.T("Started (pl)", "Started");
                case CombinedCheckStatusEnum.Planned:
                    return L.T("Planned (pl)", "Planned");
                case CombinedCheckStatusEnum.Discontinued:
                    return L.T("Discontinued (plural)", "Discontinued");
                default:
                    return "";

            }
        }

        public static string ControlPlanRegistrationTypeToString(ControlPlanRegistrationTypeEnum controlPlanRegistrationType)
        {
            // Simple registrations are labelled "Registration", and any unlisted type gives an
            // empty string.
            switch (controlPlanRegistrationType)
            {
                case ControlPlanRegistrationTypeEnum.Checklist:
                    return L.T("Checklist");
                case ControlPlanRegistrationTypeEnum.Task:
                    return L.T("Task");
                case ControlPlanRegistrationTypeEnum.Simple:
                    return L.T("Registration");
                default:
                    return "";

            }
        }
        public static DrawingPage GetDrawingAfterRegistrationSent(RegistrationSentResult result)
        {
            // Drafts never lead back to a drawing.
            if (result.IsDraft)
                return null;

            var selection = result.Selection;

            var locationType = selection?.LocationType;

            // Only point, room and control plan item locations reopen the drawing. Any other or
            // missing selection returns null.
            if (locationType is LocationType.Point or LocationType.Room or LocationType.ControlPlanItem)
            {
                // This changes the result's own selection object, so the caller's copy loses its
                // room as well.
                selection.Room = null; // We don't want to preselect the room

                // A control plan item location is shown as a plain point, while Point and Room
                // keep their type.
                selection.LocationType = locationType == LocationType.ControlPlanItem
                    ? LocationType.Point
                    : locationType.Value;

                return new DrawingPage(result.GetFilter(), selection);
            }

            return null;
        }

        /// <summary>
        /// With nonExistingIsOutdated, a missing local value counts as outdated. Otherwise a null
        /// on either side gives false.
        /// </summary>
        public static bool IsOutdated(DateTime? localModified, DateTime? remoteModified, bool nonExistingIsOutdated = false)
        {
            if (nonExistingIsOutdated && localModified is null)
                return true;

            // Differences of up to one second are treated as equal. A gap of 1.5 s gives true,
            // while 0.8 s or exactly 1 s gives false.
            return (localModified is not null && remoteModified is not null)
                   && (Math.Abs((localModified.Value - remoteModified.Value).TotalSeconds) > 1);
        }

        public static void TakeDrawingScreenshot(Page parentPage, BimSelection screenCaptureLocation, Action<List<DocumentFile>, BimSelection> callback)
        {
            // The drawing is pushed modally before Android 11, or when the top modal page is a
            // photo annotation page; otherwise it goes onto the parent's navigation stack.
            var pushAsModal = !DependencyServiceFactory.AppUtils.IsAndroid11OrNewer() || parentPage.Navigation.ModalStack.LastOrDefault() is PhotoAnnotationPage;
            var drawingPage = new DrawingPage(screenCaptureLocation, Mode.ScreenCapture, isModal: pushAsModal);

            // The handlers are declared as null first so each lambda can refer to the handler
            // variables when unsubscribing.
            EventHandler<BimSelection> locationSelectedHandler = null;
            EventHandler poppedHandler = null;

            // When the drawing page is popped, both handlers are detached so the page stops
            // calling back into this flow.
            poppedHandler = (object o, EventArgs e) =>
            {
                drawingPage.LocationSelected -= locationSelectedHandler;
                drawingPage.Popped -= poppedHandler;
            };

            // The page is closed on the main thread before the callback runs. The callback runs
            // only if the chosen location has a drawing photo, and it gets that one file plus a
            // clone of the location.
            locationSelectedHandler = (object o, BimSelection location) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The page is closed the same way it was opened: the current modal is popped,
                    // or the parent's stack is popped.
                    if (pushAsModal)
                        await CalbedexUtil.GetCurrentPage().Navigation.PopModalAsyncFixed(false);
                    else
                        await parentPage.Navigation.PopAsyncFixed(false);

                    if (location?.HasDrawingPhoto ?? false)
                    {
                        callback(new List<DocumentFile>() { location.GetDrawingPhoto() }, location.Clone());
                    }
                });
            };

            // Both handlers are attached before the push, so no selection or pop event can be
            // missed.
            drawingPage.LocationSelected += locationSelectedHandler;
            drawingPage.Popped += poppedHandler;

            // Pushing is queued on the main thread and this method returns at once. The modal path
            // wraps the drawing in an ExtendedNavigationPage.
            if (pushAsModal)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CalbedexUtil.GetCurrentPage().Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(drawingPage), false);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    parentPage.Navigation.PushAsyncFixed(drawingPage, false);
                });
            }
        }

        public static (List<TaskOfflineItem>, List<ChecklistOfflineItem>, List<ChecklistOfflineItem>) GetOfflineItemsFromControlPlanRegistrations(List<ControlPlanRegistrationCompactItem> controlPlanRegistrationCompactItem)
        {
            var taskList = new List<TaskOfflineItem>();
            var checklistList = new List<ChecklistOfflineItem>();
            var controlRegistrationList = new List<ChecklistOfflineItem>();

            // A null input gives three empty lists.
            if (controlPlanRegistrationCompactItem is not null)
            {
                foreach (var item in controlPlanRegistrationCompactItem)
                {
                    // Tasks and checklists go to their own lists. Simple and any other
                    // registration type go to the third list, also as checklist offline items.
                    if (item.Type == ControlPlanRegistrationTypeEnum.Task)
                    {
                        taskList.Add(new TaskOfflineItem(item));
                    }
                    else if (item.Type == ControlPlanRegistrationTypeEnum.Checklist)
                    {
                        checklistList.Add(new ChecklistOfflineItem(item));
                    }
                    else
                    {
                        controlRegistrationList.Add(new ChecklistOfflineItem(item));
                    }
                }
            }

            return (taskList, checklistList, controlRegistrationList);
        }

        public static List<RegistrationAction> GetAllTypeRegistrationActionsFromItemIDs(List<int> controlPlanItemIDs, bool includeTaskActions = false)
        {
            var allRegistrationActions = new List<RegistrationAction>();

            // Registration actions match when they carry any of the given item IDs, and checklist
            // actions when their control plan item ID is in the list. A null ID list matches
            // nothing.
            var registrations = Outbox<ControlPlanRegistrationAction>.Instance.GetActions(action => controlPlanItemIDs?.Any(action.HasItemID) ?? false);
            var checklists = Outbox<ChecklistAction>.Instance.GetActions(a => controlPlanItemIDs?.Contains(a.ControlPlanItemID) ?? false);
            // The result lists registration actions first, then checklist actions, then task
            // actions if they are requested.
            allRegistrationActions.AddRange(registrations.Select(action => new RegistrationAction(action)));
            allRegistrationActions.AddRange(checklists.Select(action => new RegistrationAction(action)));

            if (includeTaskActions)
            {
                // Tasks are linked through their inspection plan item ID and are included only on
                // request.
                var tasks = Outbox<TaskAction>.Instance.GetActions(a => controlPlanItemIDs?.Contains(a.InspectionPlanItemID) ?? false);
                allRegistrationActions.AddRange(tasks.Select(action => new RegistrationAction(action)));
            }

            return allRegistrationActions;
        }
    }
}
