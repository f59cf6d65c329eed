/*
 * Builds and routes task workflow objects for the field app: it creates `APP_PostTask` instances,
 * works out which actions the current user may take on a task, and opens the pages that carry
 * those actions out. Each decision reads live state from the `ProjectCache.Instance` and
 * `UserCache.Instance` singletons and from the task outbox, so results change as those caches
 * update. `PerformTaskAction` ties the pieces together. It checks guards, asks `GetActions` for
 * allowed actions, which in turn consults the subordinate helpers for send-to targets, then maps
 * them to labels and icons, shows an action sheet and pushes a compose page. The rest of the class
 * holds permission checks, filter popups, property-tree helpers and conversions from attachments
 * or posted photos into `DocumentFile` objects.
 */
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.BboxInformation;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Enums;
using Common.Extensions;
using Common.Models;
using Common.Queries;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views;
using Field.Views.Reports;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// Holds no fields, so no state carries between calls; every helper reads the caches at call
    /// time.
    /// </summary>
    public static class TaskUtilities
    {
        /// <summary>
        /// Starts a blank task with an empty, non-null `Properties` list so callers can add values
        /// straight away; `TypeID` and other fields are left for the caller to set.
        /// </summary>
        public static APP_PostTask CreateTask()
        {
            var result = new APP_PostTask { Properties = new List<PropertyValue>() };
            result.SetGuids();
            return result;
        }

        /// <summary>
        /// Seeds a post task from a compact item so the action being composed keeps the task's
        /// identity, roles and type; a missing `ControlPlanItemID` becomes 0 for
        /// `InspectionPlanItemID`.
        /// </summary>
        public static APP_PostTask CreateTask(TaskCompactItem task, TaskActionEnum action)
        {
            var result = new APP_PostTask
            {
                Title = task.TaskTitle,
                TaskID = task.TaskID,
                CreatedForRoleID = task.CreatedForRoleID,
                RecentUserRoleID = task.RecentUserRoleID,
                TypeID = task.TypeID,
                Action = action,
                InspectionPlanItemID = task.ControlPlanItemID ?? 0,
                Properties = new List<PropertyValue>()
            };
            result.SetGuids();
            return result;
        }

        /// <summary>
        /// Rebuilds a post task from a saved draft with `SaveAsDraft` set. Only title, task ID and
        /// type carry over, and unlike the other overloads no `SetGuids` call is made.
        /// </summary>
        public static APP_PostTask CreateTask(APP_Draft draft)
        {
            return new APP_PostTask
            {
                Title = draft.Title,
                TaskID = draft.TaskID,
                TypeID = draft.TypeID,
                SaveAsDraft = true,
                Properties = new List<PropertyValue>()
            };
        }

        public static ComposeTaskPage GetPunchlistComposeTaskPage(BimSelection selection = null)
        {
            // With no current project, or no punchlist type on it, the ID becomes 0 and the lookup
            // below uses that.
            var punchlistTemplateTypeID = UserCache.Instance.ProjectItemCache.CurrentProject?.PunchlistTaskTemplateTypeID ?? 0;
            var template = ProjectCache.Instance.TaskConfiguration?.GetTemplate(punchlistTemplateTypeID);
            // A missing template, or a null task configuration, returns null instead of a page, so
            // callers must handle a null result.
            if (template == null)
            {
                return null;
            }
            var task = CreateTask();
            task.TypeID = template.TypeID;
            return new ComposeTaskPage(task, selection);
        }

        public static ComposeTaskPage GetSoldUnitComposeTaskPage(BimSelection selection)
        {
            var task = CreateTask();
            // Takes the first active template flagged as a sold-unit observation; with none, no
            // page is built.
            var template = ProjectCache.Instance.TaskConfiguration.GetTaskTemplatesAllowed(false).FirstOrDefault(x => x.IsSoldUnitObservation && x.IsActive);
            if (template == null) return null;
            task.TypeID = template.TypeID;
            // GetSoldUnitSubordinate can return null, and then no page is built.
            var subordinate = GetSoldUnitSubordinate(template.TypeID);
            if (subordinate == null) return null;
            // The responsible role is preset from the subordinate, so the compose page opens
            // already addressed to the sold-unit role.
            task.ResponsibleRoleID = subordinate.Role.RoleID;
            return new ComposeTaskPage(task, selection, false);
        }

        /// <summary>
        /// Master table of actions and localized labels, rebuilt on every call. Its order decides
        /// the order of the action sheet, because the filter methods walk this list rather than the
        /// caller's list. `RequestInfoObservation` is absent, so it can only be labelled through
        /// the sold-unit table.
        /// </summary>
        private static List<(TaskActionEnum Action, string Label)> GetTaskActionsAndLabels()
        {
            return new List<(TaskActionEnum Action, string Label)>
            {
                (TaskActionEnum.New, L.T("Send")),
                (TaskActionEnum.Update, L.T("Add information")),
                (TaskActionEnum.ApproveClose, L.T("Approve close")),
                (TaskActionEnum.ApproveFollowup, L.T("Approve followup")),
                (TaskActionEnum.Assign, L.T("Assign")),
                (TaskActionEnum.Complete, L.T("Report ready")),
                (TaskActionEnum.Reject, L.T("Reject")),
                (TaskActionEnum.UpdateRfi, L.T("Add information")),
                (TaskActionEnum.ForwardRfi, L.T("Approve and forward")),
                (TaskActionEnum.RejectCloseRfi, L.T("Reject, close")),
                (TaskActionEnum.ApproveCloseRfi, L.T("Approve, close")),
                (TaskActionEnum.RequestInfoRfi, L.T("Request info")),
                (TaskActionEnum.CreateSafetyIssueFromObservation, L.T("Create safety issue")),
                (TaskActionEnum.ArchiveObservation, L.T("Archive (verb)")),
                (TaskActionEnum.DiscontinuedClose, L.T("Mark as discontinued")),
                (TaskActionEnum.DiscontinuedCloseRfi, L.T("Mark as discontinued"))
            };
        }

        /// <summary>
        /// Sold-unit label table. In the `Approved` folder the reply action reads "Reopen and
        /// reply", otherwise "Reply". Close is listed first, so it appears above the reply even
        /// though `GetActions` adds the reply first.
        /// </summary>
        private static List<(TaskActionEnum Action, string Label)> GetSoldUnitActionsAndLabels(FolderFilterKindEnum folderType)
        {
            return new List<(TaskActionEnum Action, string Label)>
            {
                (TaskActionEnum.ApproveClose, L.T("Close")),
                (TaskActionEnum.RequestInfoObservation, folderType == FolderFilterKindEnum.Approved ? L.T("Reopen and reply") : L.T("Reply"))
            };
        }

        public static List<(TaskActionEnum Action, string Label)> GetTaskActionLabelsForActions(List<TaskActionEnum> actions)
        {
            // Keeps master-table order, drops any requested action that has no label entry, and
            // never duplicates an entry even if `actions` repeats one.
            return GetTaskActionsAndLabels().Where(a => actions.Contains(a.Action)).ToList();
        }

        public static List<(TaskActionEnum Action, string Label)> GetActionLabelsForSoldUnitActions(FolderFilterKindEnum folderType, List<TaskActionEnum> actions)
        {
            return GetSoldUnitActionsAndLabels(folderType).Where(a => actions.Contains(a.Action)).ToList();
        }

        public static string TaskActionEnumToString(this TaskActionEnum action)
        {
            // When no entry matches, `FirstOrDefault` returns a default tuple whose `Label` is
            // null, so the fallback applies. For example, `RequestInfoObservation` comes back as
            // the "Send" label.
            return GetTaskActionsAndLabels().FirstOrDefault(a => a.Action == action).Label ?? L.T("Send");
        }

        public static Color GetSafetySeverityColor(SeverityEnum severity)
        {
            // The colour text comes from the localization lookup keyed by severity. A severity not
            // listed in the switch throws instead of returning a colour.
            string hex;
            switch (severity)
            {
                case SeverityEnum.Low:
                    hex = L.T("#severityLow");
                    break;
                case SeverityEnum.Moderate:
                    hex = L.T("#severityModerate");
                    break;
                case SeverityEnum.High:
                    hex = L.T("#severityHigh");
                    break;
                case SeverityEnum.Critical:
                    hex = L.T("#severityCritical");
                    break;
                case SeverityEnum.VeryCritical:
                    hex = L.T("#severityVeryCritical");
                    break;
                default: throw new NotImplementedException($"{nameof(GetSafetySeverityColor)}(...) needs to implement {Enum.GetName(typeof(SeverityEnum), severity)}");
            }
            // An empty lookup result yields a transparent colour rather than a parse attempt. A
            // value written with a 0x prefix is rewritten to the # form before parsing.
            if (hex == "") return Color.Transparent;
            return Color.FromHex(hex.Replace("0x", "#"));
        }

        /// <summary>
        /// Narrows the workflow candidates to roles of type `Task`, removing entries in place on
        /// the list returned by `GetAllTaskTypeSubordinates`.
        /// </summary>
        public static List<APP_Subordinate> GetTaskSubordinates(int taskTypeID, bool isNewTask, int recentUserRoleID, bool allowFlowChange = true)
        {
            var allTaskTypeSubordinates = GetAllTaskTypeSubordinates(taskTypeID, isNewTask, recentUserRoleID, allowFlowChange);
            allTaskTypeSubordinates.RemoveAll(sub => sub.Role.RoleType != RoleTypeEnum.Task);
            return allTaskTypeSubordinates;
        }

        /// <summary>
        /// Chooses the candidate source for task and safety-issue routing. For an update with flow
        /// change off, it uses roles under the recent role as parent. For a new task, it uses roles
        /// allowed to create the type, ignoring `allowFlowChange`. Otherwise it merges direct and
        /// cross-workflow subordinates.
        /// </summary>
        private static List<APP_Subordinate> GetAllTaskTypeSubordinates(int taskTypeID, bool isNewTask, int recentUserRoleID, bool allowFlowChange = true)
        {
            var taskConfigurationCache = ProjectCache.Instance.TaskConfiguration;
            if (!allowFlowChange && !isNewTask) // We use Parent role only when allowFlowChange is false (Conf-02=5)
            {
                return taskConfigurationCache.GetSubordinatesWithParentRoleID(recentUserRoleID);
            }

            if (isNewTask)
            {
                // send to any of my subordinates that have matching TaskType
                return taskConfigurationCache.GetSubordinatesAllowedToCreate(taskTypeID: taskTypeID);
            }

            // task update
            var subordinates = taskConfigurationCache.GetSubordinates(taskTypeID: taskTypeID, recentUserRoleID: recentUserRoleID);
            // When the recent role is unknown, the cross-workflow merge is skipped and only the
            // direct subordinates are returned.
            var myRole = taskConfigurationCache.GetRole(recentUserRoleID);
            if (myRole != null)
            {
                var workflowSubordinates = taskConfigurationCache.GetSubordinatesFromOtherWorkflows(myRole.RootRoleID, taskTypeID);
                subordinates.AddRange(workflowSubordinates);
                // Deduplicates by `RoleID`, keeping the first occurrence, so a direct subordinate
                // wins over a cross-workflow entry for the same role.
                subordinates = subordinates.DistinctBy(r => r.Role.RoleID).ToList();
            }

            return subordinates;
        }

        /// <summary>
        /// Returns the first create-allowed subordinate whose role is a sold-unit observation role,
        /// or null when there is none.
        /// </summary>
        public static APP_Subordinate GetSoldUnitSubordinate(int taskTypeID)
        {
            return ProjectCache.Instance.TaskConfiguration.GetSubordinatesAllowedToCreate(taskTypeID)
                .FirstOrDefault(subordinate => subordinate.Role.RoleType == RoleTypeEnum.SoldUnitObservation);
        }

        /// <summary>
        /// Calls `GetAllTaskTypeSubordinates` with the default `allowFlowChange` of true, so safety
        /// issues never take the parent-role path; only `SafetyIssue` roles remain.
        /// </summary>
        public static List<APP_Subordinate> GetSafetyIssueSubordinates(int taskTypeID, bool isNewTask, int recentUserRoleID)
        {
            var allTaskTypeSubordinates = GetAllTaskTypeSubordinates(taskTypeID, isNewTask, recentUserRoleID);
            allTaskTypeSubordinates.RemoveAll(sub => sub.Role.RoleType != RoleTypeEnum.SafetyIssue);
            return allTaskTypeSubordinates;
        }

        /// <summary>
        /// Picks RFI send-to targets. New RFIs use roles allowed to create the type, while existing
        /// ones use roles under the recent role as parent.
        /// </summary>
        public static List<APP_Subordinate> GetRfiSubordinates(bool isNew, int taskTypeID, int recentUserRoleID)
        {
            List<APP_Subordinate> subordinates;

            if (isNew)
            {
                subordinates = ProjectCache.Instance.TaskConfiguration.GetSubordinatesAllowedToCreate(taskTypeID: taskTypeID);
            }
            else
            {
                subordinates = ProjectCache.Instance.TaskConfiguration.GetSubordinatesWithParentRoleID(recentUserRoleID);
            }

            // Keeps only RFI roles bound to this RFI type. For example, with candidates (Rfi, type
            // 7), (Rfi, type 9) and a Task role, and `taskTypeID` 7, only the first survives. A
            // null list stays null.
            subordinates?.RemoveAll(s =>
            {
                if (s.Role.RoleType == RoleTypeEnum.Rfi)
                {
                    return s.Role.RfiTaskTypeID != taskTypeID;
                }

                return true;
            });

            return subordinates?.ToList();
        }

        public static List<APP_Subordinate> GetRfiSuperiors(int recentUserRoleID)
        {
            // Returns null when the configuration gives no superiors; otherwise it returns only
            // the superiors whose role type is `Rfi`.
            var subordinates = ProjectCache.Instance.TaskConfiguration.GetSuperiors(recentUserRoleID);
            if (subordinates == null) return null;
            var roles = subordinates.Where(s => s.Role.RoleType == RoleTypeEnum.Rfi);
            return roles?.ToList();
        }

        /// <summary>
        /// True only when the role's root is itself. A missing root makes the comparison of a null
        /// `RoleID` against `roleID` false.
        /// </summary>
        public static bool IsRootRole(int roleID)
        {
            // We access the most recently updated cache to get the most updated state.
            return ProjectCache.Instance.TaskConfiguration.GetRootRoleForRole(roleID)?.RoleID == roleID;
        }

        /// <summary>
        /// Computes the allowed actions in four exclusive branches: RFI, safety observation,
        /// sold-unit observation, then ordinary tasks including safety issues. The list is in
        /// insertion order, but the label tables reorder it for display. It can be empty, which
        /// `PerformTaskAction` reports as no possible actions.
        /// </summary>
        public static List<TaskActionEnum> GetActions(TaskCompactItem task)
        {
            var actions = new List<TaskActionEnum>();
            // A `TaskID` of 0 marks a task not yet created; this flag selects the new-task paths
            // in the subordinate helpers.
            var isNewTask = task.TaskID == 0;
            if (task.IsRfi)
            {
                // Folders in which an RFI counts as finished; they limit it to forwarding at most.
                var rfiDone = task.Folder == FolderFilterKindEnum.ApprovedClosedRfi
                              || task.Folder == FolderFilterKindEnum.RejectedClosedRfi
                              || task.Folder == FolderFilterKindEnum.Rejected
                              || task.Folder == FolderFilterKindEnum.Approved
                              || task.Folder == FolderFilterKindEnum.Discontinued
                              || task.Folder == FolderFilterKindEnum.DiscontinuedRfi;

                // An open RFI viewed from the role it was created for. `UpdateRfi` is always
                // offered. `ForwardRfi` (when there are targets) and `RejectCloseRfi` are added
                // only if a user holds the currently assigned role.
                if (!rfiDone && (task.RecentUserRoleID == task.CreatedForRoleID))
                {
                    var subordinates = GetRfiSubordinates(isNewTask, task.TypeID, task.RecentUserRoleID);

                    var hassendto = subordinates.Any(); // If there are no allowed workers (Managed-id= 3,12,13,14) 
                    // the SendTo button should not appear even though we have a subordinate
                    var roleForCurrentCycle = ProjectCache.Instance.TaskConfiguration.GetRole(task.AssignedToRoleID ?? 0);

                    actions.Add(TaskActionEnum.UpdateRfi);
                    if (roleForCurrentCycle?.UserOnRole == true)
                    {
                        if (hassendto) actions.Add(TaskActionEnum.ForwardRfi);
                        actions.Add(TaskActionEnum.RejectCloseRfi);
                    }
                }
                else
                {
                    // A finished RFI, or an open one seen from a role other than its creator. A
                    // `RecentUserRoleID` of 0 or less yields no RFI actions at all.
                    if (task.RecentUserRoleID > 0) // Not already on the recent role
                    {
                        var subordinates = GetRfiSubordinates(isNewTask, task.TypeID, task.RecentUserRoleID);
                        var hassendto = subordinates.Any(); // If there are no allowed workers (Managed-id= 3,12,13,14) 
                        // the SendTo button should not appear even though we have a subordinate
                        if (rfiDone)
                        {
                            if (hassendto)
                            {
                                actions.Add(TaskActionEnum.ForwardRfi);
                            }
                        }
                        else
                        {
                            // Open RFI away from its creator role. For example, with a user on the
                            // assigned role, no subordinates and one RFI superior, the result is
                            // `UpdateRfi`, `ApproveCloseRfi`, `RequestInfoRfi`, `RejectCloseRfi`.
                            actions.Add(TaskActionEnum.UpdateRfi);
                            var roleForCurrentCycle = ProjectCache.Instance.TaskConfiguration.GetRole(task.AssignedToRoleID ?? 0);
                            if (roleForCurrentCycle?.UserOnRole == true)
                            {
                                // Forward and approve-close exclude each other: approve-close is
                                // offered only when there is nobody to forward to.
                                if (hassendto)
                                {
                                    actions.Add(TaskActionEnum.ForwardRfi);
                                }
                                else
                                {
                                    actions.Add(TaskActionEnum.ApproveCloseRfi);
                                }

                                // GetRfiSuperiors can return null, which means no reply target.
                                var recentRFISuperiors = GetRfiSuperiors(task.RecentUserRoleID);
                                var hasReplyTo = recentRFISuperiors?.Any() == true;
                                if (hasReplyTo)
                                {
                                    actions.Add(TaskActionEnum.RequestInfoRfi);
                                }

                                actions.Add(TaskActionEnum.RejectCloseRfi);
                            }
                        }
                    }
                }
            }
            else if (task.TypeUsage == CommentTypeUsageEnum.SafetyObservation)
            {
                var roleForCurrentCycle = ProjectCache.Instance.TaskConfiguration.GetRole(task.AssignedToRoleID ?? 0);
                // The observation actions are offered if a user holds the assigned role, or if the
                // current project is construction management.
                if (roleForCurrentCycle?.UserOnRole == true || UserCache.Instance.ProjectItemCache.CurrentProject.IsConstructionManagement)
                {
                    actions.Add(TaskActionEnum.CreateSafetyIssueFromObservation);
                    // Archiving is offered only for observations not already in the `Archived`
                    // folder; creating a safety issue stays available.
                    if (task.Folder != FolderFilterKindEnum.Archived)
                    {
                        actions.Add(TaskActionEnum.ArchiveObservation);
                    }
                }
            }
            else if (task.TypeUsage == CommentTypeUsageEnum.SoldUnitObservation)
            {
                // A reply is always offered. Close is hidden once the observation sits in
                // `Approved`, where the reply is labelled as reopen and reply.
                actions.Add(TaskActionEnum.RequestInfoObservation);
                if (task.Folder != FolderFilterKindEnum.Approved) actions.Add(TaskActionEnum.ApproveClose);
            }
            else
            {
                // The creator role gets update, assign and approve-close without any subordinate
                // check; approve-followup depends on the project setting.
                if (task.RecentUserRoleID == task.CreatedForRoleID)
                {
                    actions.Add(TaskActionEnum.Update);
                    actions.Add(TaskActionEnum.Assign);
                    actions.Add(TaskActionEnum.ApproveClose);
                    if (ProjectCache.Instance.ProjectConfiguration.HasApproveFollowUp)
                        actions.Add(TaskActionEnum.ApproveFollowup);
                }
                else if (task.RecentUserRoleID > 0) // Not already on the recent role
                {
                    // A missing template counts as flow change not allowed. Safety issues ignore
                    // this flag because their helper always uses the default.
                    var taskTemplate = ProjectCache.Instance.TaskConfiguration.GetTemplate(task.TypeID);
                    var allowFlowChange = taskTemplate?.AllowFlowChange == true;
                    var subordinates = task.TypeUsage == CommentTypeUsageEnum.SafetyIssue
                        ? GetSafetyIssueSubordinates(task.TypeID, isNewTask, task.RecentUserRoleID)
                        : GetTaskSubordinates(task.TypeID, isNewTask, task.RecentUserRoleID, allowFlowChange);
                    var hassendto = subordinates.Any(); // If there are no allowed workers (Managed-id= 3,12,13,14) 
                    // the SendTo button should not appear even though we have a subordinate

                    actions.Add(TaskActionEnum.Update);
                    // Assign needs at least one send-to target, while complete and reject are
                    // always offered to a non-creator role.
                    if (hassendto) actions.Add(TaskActionEnum.Assign);
                    actions.Add(TaskActionEnum.Complete);
                    actions.Add(TaskActionEnum.Reject);
                }
            }
            return actions;
        }

        /// <summary>
        /// Maps an action to its sheet icon file. Actions without a case, such as `New` and the
        /// discontinue actions, get null.
        /// </summary>
        public static string GetTaskActionIcon(TaskActionEnum action)
        {
            switch (action)
            {
                case TaskActionEnum.ApproveClose:
                case TaskActionEnum.ApproveFollowup:
                case TaskActionEnum.ApproveCloseRfi:
                    return "Checkmark.png";
                case TaskActionEnum.Update:
                case TaskActionEnum.UpdateRfi:
                case TaskActionEnum.CreateSafetyIssueFromObservation:
                    return "Add.png";
                case TaskActionEnum.Complete:
                case TaskActionEnum.RequestInfoRfi:
                case TaskActionEnum.RequestInfoObservation:
                    return "Reply.png";
                case TaskActionEnum.Assign:
                case TaskActionEnum.ForwardRfi:
                    return "Forward.png";
                case TaskActionEnum.Reject:
                case TaskActionEnum.RejectCloseRfi:
                case TaskActionEnum.ArchiveObservation:
                    return "Close.png";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Flattens the property tree depth-first, putting each parent before its descendants.
        /// Children of a conditional node are still included. For example, A with a conditional
        /// child C that holds B gives [A, B]. A null list yields an empty result.
        /// </summary>
        public static IEnumerable<ViewPropertyDefinition> GetChildrenRecursively(this List<ViewPropertyDefinition> properties)
        {
            var allProperties = new List<ViewPropertyDefinition>();
            foreach (var child in properties ?? new List<ViewPropertyDefinition>())
            {
                // Conditional headers are loaded from the template since they get deleted by POST forms
                // here we skip them.
                if (child.ValueType != PropertyTypeEnum.Conditional) allProperties.Add(child);
                allProperties.AddRange(GetChildrenRecursively(child.Children));
            }
            return allProperties;
        }

        /// <summary>
        /// Drives the whole action flow from a list tap. The method is async void, so the caller
        /// cannot await it; `actionPerformed` fires only once a valid action is chosen. The guards
        /// run in order and each shows an alert and stops.
        /// </summary>
        public static async void PerformTaskAction(int projectID, Page opener, TaskCompactItem task, Action actionPerformed = null)
        {
            if (task == null)
            {
                await opener.DisplayAlert(L.T("An error occurred"), L.T("Please try again."), L.T("OK"));
                CrashReporting.ReportError(new NullReferenceException("GetReportDisplayAction: TaskCompactItem task is null"));
                return;
            }
            // Stops only when templates are missing while an update is running. Missing templates
            // with no update in progress fall through to the per-template check.
            if (ProjectCache.Instance.TaskConfiguration.Templates == null && ProjectCache.Instance.TaskConfiguration.Updating)
            {
                await opener.DisplayAlert(L.T("Project configuration is updating"), L.T("Please try again later."), L.T("OK"));
                return;
            }

            if (ProjectCache.Instance.TaskConfiguration.GetTemplate(task.TypeID) == null)
            {
                await opener.DisplayAlert(L.T("Template not found"), L.T("Please try again later."), L.T("OK"));
                // Starts a forced remote refresh that bypasses the cooldown, so a later retry can
                // find the template; this attempt still ends here.
                ProjectCache.Instance.TaskConfiguration.Update(loadFromCache: false, remote: true, overrideCooldown: true);
                return;
            }

            // Blocks composing while an earlier change for this task is queued, so one task never
            // gets two outbox actions.
            if (Outbox<TaskAction>.Instance.ContainsAction(task.TaskID))
            {
                await opener.DisplayAlert(L.T("Pending update"), L.T("You cannot change this task before the previous change in the outbox has been sent."), L.T("OK"));
                return;
            }

            if (task.IsManagedHoldPointsChecklist)
            {
                await opener.DisplayAlert(L.T("No actions"), null, L.T("OK"));
                return;
            }

            var actionEnums = GetActions(task);

            // Sold-unit observations use their own label table; every other task uses the master
            // table. Actions with no label entry disappear from the sheet.
            var actionsAndLabels = task.TypeUsage == CommentTypeUsageEnum.SoldUnitObservation ? GetActionLabelsForSoldUnitActions(task.Folder, actionEnums) : GetTaskActionLabelsForActions(actionEnums);

            if (!actionsAndLabels.Any())
            {
                await opener.DisplayAlert(L.T("No actions"), L.T("No actions are possible for this task."), L.T("OK"));
                return;
            }

            // Each sheet item carries its enum in `Data`, which is cast back below. A null result
            // means the sheet was dismissed without a choice.
            var result = await ActionSheet.Show(
                actionsAndLabels.Select(t => new ActionSheetItem(t.Label, GetTaskActionIcon(t.Action), data: t.Action)).ToList(), task.IdentificationField, null, task.TaskTitle);
            if (result == null) return;

            var action = (TaskActionEnum)result.Data;
            // Acts only on an action that `GetActions` produced for this task.
            if (actionEnums.Contains(action))
            {
                // The callback runs before any page is built, so it still fires when the
                // safety-issue path below returns early.
                actionPerformed?.Invoke();

                ComposeTaskPage reportPage;

                if (action == TaskActionEnum.CreateSafetyIssueFromObservation)
                {
                    // `!` applies to the nullable `Any` result. With null templates the expression
                    // is null, compares unequal to true and the flow continues. The alert shows
                    // only when templates exist and none is an active safety issue.
                    if (!ProjectCache.Instance.TaskConfiguration.Templates?.Any(x => x.IsSafetyIssue && x.IsActive) == true)
                    {
                        Device.BeginInvokeOnMainThread(() => opener.DisplayAlert(null, L.T("Safety issues are currently not activated on this project. Please contact your project administrator."), "OK"));
                        return;
                    }

                    Analytics.TrackEvent("Safety", "Created a Safety issue based on an observation");

                    // The task cache is fetched and poked before the conversion view model is
                    // created around it, together with the compact item and a null preparation
                    // parent.
                    var cache = ProjectCache.Instance.GetTaskCache(projectID, task.TaskID);
                    cache.Poke();
                    var taskCache = cache;
                    var guid = task;
                    var preparationParent = (int?)null;

                    var conversionViewModel = new TaskConversionViewModel(taskCache, guid, preparationParent);
                    var progressLoaderPopup = new ActivityPopupPage(conversionViewModel);

                    // The progress popup is pushed on the main thread and `Start` is awaited. Only
                    // a `Popped` close reads the conversion result; any other close removes the
                    // popup and abandons the action.
                    Device.BeginInvokeOnMainThread(() => opener.Navigation.PushPopupAsyncFixed(progressLoaderPopup, animate: true));
                    var popped = await progressLoaderPopup.Start();
                    if (popped == ActivityPopupViewModelBase.ClosedEvent.Popped)
                    {
                        var (taskItem, bboxSelection, preparationID, files) = conversionViewModel.GetResult();
                        var task1 = taskItem;
                        var selection = bboxSelection;
                        var preparationID1 = preparationID;
                        var files1 = files;
                        // The compose page receives the converted task, its selection, the
                        // converted files and the preparation ID; the remaining arguments are
                        // fixed literals.
                        reportPage = new ComposeTaskPage(task1, selection, false, null, false, new ObservableCollection<DocumentFile>(files1), null, preparationID1);

                        Device.BeginInvokeOnMainThread(() => opener.Navigation.PopPopupAsyncFixed());
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => opener.Navigation.PopPopupAsyncFixed());
                        return;
                    }
                }
                else
                {
                    reportPage = GetComposeTaskPageForAction(projectID, task, action);
                }
                // Both branches end by wrapping the page in a navigation page and presenting it
                // modally.
                await opener.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(reportPage));
            }
        }

        /// <summary>
        /// Runs the report action and prefers a returned `Task`, copying the action onto it.
        /// Otherwise it uses the returned `Item` with the action. If neither is present it throws.
        /// </summary>
        public static ComposeTaskPage GetComposeTaskPageForAction(int projectID, TaskCompactItem task, TaskActionEnum action)
        {
            var taskReportAction = new TaskReportAction(action);
            ComposeTaskPage reportPage;
            var result = taskReportAction.Perform(projectID, task);
            if (result.Task != null)
            {
                result.Task.Action = result.Action;
                reportPage = new ComposeTaskPage(result.Task);
            }
            else if (result.Item != null)
            {
                reportPage = new ComposeTaskPage(result.Item, result.Action);
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    "Task and Item cannot both be null");
            }
            return reportPage;
        }

        /// <summary>
        /// Opens a task. Managed hold-point checklists go to a modal checklist page; everything
        /// else gets a pushed report page. The method is async void, so navigation failures do not
        /// reach the caller.
        /// </summary>
        public static async void ShowTask(Page sender, TaskCompactItem item)
        {
            if (item.IsManagedHoldPointsChecklist)
            {
                // Hold-point items must have `ManagedChecklistID` set; `.Value` throws otherwise.
                var checklistID = item.ManagedChecklistID.Value;
                Page checklistPage = null;
                // A checklist change still queued in the outbox is reopened from that action, so
                // unsent edits are shown instead of the stored checklist.
                if (Outbox<ChecklistAction>.Instance.TryGetActionIfAvailable(checklistID, out var action))
                {
                    checklistPage = new ComposeChecklistPage(action);
                }

                // Whenever no outbox action came back, the checklist is opened by its ID.
                if (action == null)
                {
                    checklistPage = new ComposeChecklistPage(checklistID);
                }

                if (checklistPage != null)
                {
                    await sender.Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(checklistPage));
                }
                return;
            }

            var viewModel = new ReportViewModel(item);
            await sender.Navigation.PushAsyncFixed(new ReportPage(viewModel));
        }

        /// <summary>
        /// Resolves a queued outbox action into an editable compose page, or into a title and
        /// message for the caller to show. A null action is reported as already sent.
        /// </summary>
        public static (Page Page, string Title, string Message) GetTaskActionPage(TaskAction action)
        {
            if (action == null) return (null, L.T("Error"), L.T("The task has been sent."));

            Page page;
            var task = action.Data;
            // `CanEdit` always fills `reason`, so the reason is only meaningful when `canEdit` is
            // false; the hint appears only while the configuration is updating.
            var (canEdit, reason, hint) = CanEdit(task.TypeID);

            // Daily-log entries are never reopened here, whatever the template state.
            if (action.IsDailyLog)
            {
                canEdit = false;
                reason = L.T("Cannot open Daily log");
                hint = L.T("You have to submit the entry before you can edit it again");
            }

            // We cannot edit the task if we do not have the template with the correct version.
            if (!canEdit) return (null, reason, hint);

            // The compose page is given the outbox action itself, so saving can work on the queued
            // change.
            page = new ComposeTaskPage(task, null, false, action);

            return (page, null, null);
        }

        public static bool CanShowRequestExternalInput(TaskCompactItem task)
        {
            // The edit requested is by external user action, therefore it does not relate to who is currently in the app.
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject == true) return false;
            // Punchlist projects and safety observations never show the option, and neither does a
            // task with no assigned role.
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.IsFieldPunchlist == true) return false;
            if (task.TypeUsage == CommentTypeUsageEnum.SafetyObservation) return false;
            if (!task.AssignedToRoleID.HasValue) return false;
            var roleForCurrentCycle = ProjectCache.Instance.TaskConfiguration.GetRole(task.AssignedToRoleID.Value);

            // An unknown assigned role, or an RFI closed as approved or rejected, hides the
            // option; otherwise it follows whether a user holds the assigned role.
            if (roleForCurrentCycle == null || task.Folder == FolderFilterKindEnum.ApprovedClosedRfi || task.Folder == FolderFilterKindEnum.RejectedClosedRfi) return false;
            return roleForCurrentCycle.UserOnRole;
        }

        /// <summary>
        /// Reminders are never offered for safety or sold-unit observations. Otherwise they need a
        /// construction-management project or some configured role whose `DisciplineID` equals the
        /// task's `WorkflowID`.
        /// </summary>
        public static bool CanShowSendReminder(TaskCompactItem task)
        {
            var isConstructionManagement = UserCache.Instance.ProjectItemCache.CurrentProject.IsConstructionManagement;
            var isCurrentRole = ProjectCache.Instance.TaskConfiguration.Roles?.Any(r => r.DisciplineID == task.WorkflowID) == true;
            return task.TypeUsage != CommentTypeUsageEnum.SafetyObservation && task.TypeUsage != CommentTypeUsageEnum.SoldUnitObservation && (isConstructionManagement || isCurrentRole);
        }

        /// <summary>
        /// Linking needs a normal, safety-issue or safety-observation type, and a project that is
        /// neither a punchlist nor limited to safety observations. With no current project,
        /// `!project?.IsFieldPunchlist` is null, so the result is false.
        /// </summary>
        public static bool CanLinkTasks(CommentTypeUsageEnum type)
        {
            var template = type == CommentTypeUsageEnum.Normal || type == CommentTypeUsageEnum.SafetyIssue || type == CommentTypeUsageEnum.SafetyObservation;
            var project = UserCache.Instance.ProjectItemCache.CurrentProject;
            return !project?.IsFieldPunchlist == true && !project?.CanOnlyCreateSafetyObservation == true && template;
        }

        /// <summary>
        /// Decides discontinue rights. Null, already-discontinued tasks and tasks with a queued
        /// outbox change are refused first.
        /// </summary>
        public static bool CanDiscontinueTasks(TaskCompactItem task)
        {
            if (task == null || task.Folder == FolderFilterKindEnum.Discontinued || task.Folder == FolderFilterKindEnum.DiscontinuedRfi) return false;
            if (Outbox<TaskAction>.Instance.ContainsAction(task.TaskID)) return false;
            if (task.IsRfi)
            {
                // For RFIs, only construction-management projects may discontinue, and only when
                // the task's workflow matches the discipline of the recent role. An unknown role
                // makes the comparison false.
                var role = ProjectCache.Instance.TaskConfiguration.GetRole(task.RecentUserRoleID);
                // Only construction management can discontinue RFIs from other disciplines.
                if (UserCache.Instance.ProjectItemCache.CurrentProject.IsConstructionManagement)
                    return task.WorkflowID == role?.DisciplineID;
                return false;
            }
            // This part is for issues and observations.
            if (task.TypeUsage == CommentTypeUsageEnum.Normal || task.TypeUsage == CommentTypeUsageEnum.SafetyIssue)
                return task.RecentUserRoleID == task.CreatedForRoleID;
            return false;
        }

        public static string GetFileUrl(this APP_TaskReportEntryAttachment remoteFile)
        {
            // Resolves the attachment's stored URL through `FieldUtilities.GetURL`, as the
            // attachment converters below also do.
            return FieldUtilities.GetURL(remoteFile.RemoteFileUrl);
        }

        /// <summary>
        /// Editing depends only on the template for the type being present. The reason text is
        /// filled either way, so check `CanEdit` first.
        /// </summary>
        public static (bool CanEdit, string Reason, string Hint) CanEdit(int typeID)
        {
            var hasTaskTemplate = ProjectCache.Instance.TaskConfiguration.GetTemplate(typeID) != null;
            var reason = L.T("Template not available");
            var hint = ProjectCache.Instance.TaskConfiguration.Updating ? L.T("Please try again.") : null;
            return (hasTaskTemplate, reason, hint);
        }

        public static bool IsMultiSelectList(this ViewPropertyDefinition item)
        {
            // Multi-select lists and multi-select persons both count as multi-select.
            return item.ValueType == PropertyTypeEnum.MultiSelectList ||
                item.ValueType == PropertyTypeEnum.MultiSelectPerson;
        }

        public static bool HasHelpTextOrDocument(this ViewPropertyDefinition item)
        {
            // True for a non-blank description or at least one description file.
            return !string.IsNullOrWhiteSpace(item.Description) || item.DescriptionFiles?.Any() == true;
        }

        public static RegistrationItemData.ValueType ToCellValueType(this PropertyTypeEnum valueType)
        {
            // All choice-based property types collapse to the `Enum` cell type. Any type without a
            // case, such as `Conditional`, throws after the switch.
            switch (valueType)
            {
                case PropertyTypeEnum.Enum:
                case PropertyTypeEnum.MultiSelectList:
                case PropertyTypeEnum.Person:
                case PropertyTypeEnum.MultiSelectPerson:
                case PropertyTypeEnum.ProjectCompany:
                case PropertyTypeEnum.Severity:
                case PropertyTypeEnum.SafetyCategory:
                case PropertyTypeEnum.SafetySubcategory:
                    return RegistrationItemData.ValueType.Enum;
                case PropertyTypeEnum.Text:
                    return RegistrationItemData.ValueType.String;
                case PropertyTypeEnum.Color:
                    return RegistrationItemData.ValueType.Color;
                case PropertyTypeEnum.Integer:
                    return RegistrationItemData.ValueType.Integer;
                case PropertyTypeEnum.Float:
                    return RegistrationItemData.ValueType.Float;
                case PropertyTypeEnum.Date:
                    return RegistrationItemData.ValueType.Date;
                case PropertyTypeEnum.DateTime:
                    return RegistrationItemData.ValueType.DateTime;
                case PropertyTypeEnum.Invalid:
                    return RegistrationItemData.ValueType.Invalid;
            }
            throw new NotImplementedException($"{nameof(ToCellValueType)}() needs to implement {Enum.GetName(typeof(PropertyTypeEnum), valueType)}");
        }

        /// <summary>
        /// Conditional properties have properties as children.
        /// </summary>
        /// <param name="propertyDefinition"></param>
        /// <returns></returns>
        public static bool IsConditionalProperty(ViewPropertyDefinition propertyDefinition)
        {
            // Only enum, severity and multi-select-list properties qualify, and only with at least
            // one child, all of them `Conditional`. A mix of child types gives false.
            if (propertyDefinition.ValueType == PropertyTypeEnum.Enum ||
                propertyDefinition.ValueType == PropertyTypeEnum.Severity ||
                propertyDefinition.ValueType == PropertyTypeEnum.MultiSelectList)
            {
                if (propertyDefinition.Children?.Any() == true)
                {
                    return propertyDefinition.Children.All(x => x.ValueType == PropertyTypeEnum.Conditional);
                }
            }

            return false;
        }

        public static bool IsChildConditionalFulfilled(List<string> selectedValues, ViewPropertyDefinition child)
        {
            // A child matches its own `ValueDefinition` plus any `ConditionValues`, all compared
            // by exact string equality.
            var allowedValues = new List<string> { child.ValueDefinition };
            if (child.ConditionValues?.Any() == true) allowedValues.AddRange(child.ConditionValues); // Add vats so they are treated as equal.

            // An empty selection never fulfils a condition. For example, selected ["B"] against
            // definition "A" with condition values ["B"] returns true.
            return selectedValues.Any() && allowedValues.Any(x => selectedValues.Any(y => y == x));
        }

        /// <summary>
        /// Get all types that are available in the current workflows.
        /// Open the modal page for filtering on types and call the callback
        /// with the resulting list of task templates.
        /// </summary>
        public static void ShowSelectTaskTypePage(List<FilterTaskTemplate> selectedTaskTemplates, Action<FilterSelectionResult<FilterTaskTemplate>> callback, Action closed = null)
        {
            // The hold-point checklist entry is offered only when the checklist configuration
            // contains a hold-points template.
            var hasHoldPointsChecklists = ProjectCache.Instance.ChecklistConfiguration.Templates?.Any(t => t.IsHoldPointsChecklist) == true;
            // Send-checklist templates are excluded, and the rest are sorted case-insensitively on
            // the `Pad10` form of the prefix. A template is pre-checked when a selected
            // non-hold-point filter has the same `TypeID`.
            var tasks = ProjectCache.Instance.TaskConfiguration.GetTemplates()
                .Where(t => !t.IsSendChecklist)
                .OrderBy(t => t.Prefix.Pad10(), StringComparer.InvariantCultureIgnoreCase)
                .Select(template => new ListItem
                {
                    Name = template.Name,
                    Checked = selectedTaskTemplates?.Any(t => !t.IsHoldPointChecklist && t.Template.TypeID == template.TypeID) == true,
                    Data = FilterTaskTemplate.From(template),
                    Image = GetTaskTemplateIconFileName(template)
                }).ToList();

            // The hold-point pseudo-entry is appended after the sorted templates, so it always
            // comes last.
            if (hasHoldPointsChecklists)
            {
                var data = FilterTaskTemplate.HoldPointChecklist;
                var item = new ListItem
                {
                    Name = data.Name,
                    Checked = selectedTaskTemplates?.Any(t => t.IsHoldPointChecklist) == true,
                    Data = data,
                    Image = "Checklist.png"
                };
                tasks.Add(item);
            }

            // Event handlers are attached before the popup is pushed onto whichever page is
            // current; an empty list still opens, showing an error status.
            var popup = new FilterPopupPage<FilterTaskTemplate>(L.T("Types"), tasks, FilterUtilities.PopupConfiguration, callback, closed);
            if (!tasks.Any())
            {
                popup.ShowErrorStatus(L.T("No types"));
            }
            popup.ItemsSelected += FilterUtilities.FilterPopupPage_ItemsSelected<FilterTaskTemplate>;
            popup.Popped += FilterUtilities.FilterPopupPage_Popped<FilterTaskTemplate>;
            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(popup);
        }

        public static bool MoreThanOneTemplateAvailable()
        {
            var templates = ProjectCache.Instance.TaskConfiguration.Templates;
            // Counts only templates with a positive `TypeID`. Null templates compare as null
            // greater than 1, which is false.
            return templates?.Count(x => x.TypeID > 0) > 1;
        }

        public static string GetTaskTemplateIconFileName(APP_TaskTemplate template)
        {
            // The RFI check comes first, so a template flagged both as RFI and as safety gets the
            // RFI icon.
            if (template.IsRfi)
            {
                return "ApprovalTemplate.png";
            }
            else if (template.IsSafetyObservation || template.IsSafetyIssue)
            {
                return CalbedexUtil.OnPlatform("SafetyHatSelected.png", "SafetyHat.png");
            }
            return "TaskTemplate.png";
        }

        /// <summary>
        /// Get all work packages that are available in the current workflows.
        /// Open the modal page for filtering on work packages and call the callback
        /// with the resulting list of work packages.
        /// </summary>
        public static void ShowSelectWorkPackagePage(List<APP_WorkPackage> selectedWorkPackages, Action<FilterSelectionResult<APP_WorkPackage>> callback, Action closed = null)
        {
            // Without configured work packages the list is null; the popup still opens and shows
            // the empty status.
            var workPackages = ProjectCache.Instance.TaskConfiguration.WorkPackages?.Select(workPackage => new ListItem
            {
                Name = workPackage.Name,
                Checked = selectedWorkPackages?.Any(wp => wp.ID == workPackage.ID) == true,
                Data = workPackage
            }).ToList();

            var popup = new FilterPopupPage<APP_WorkPackage>(L.T("Work packages"), workPackages, FilterUtilities.PopupConfiguration, callback, closed);
            if (workPackages?.Any() != true)
            {
                popup.ShowErrorStatus(L.T("No work packages"));
            }
            popup.ItemsSelected += FilterUtilities.FilterPopupPage_ItemsSelected<APP_WorkPackage>;
            popup.Popped += FilterUtilities.FilterPopupPage_Popped<APP_WorkPackage>;
            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(popup);
        }

        /// <summary>
        /// Get all workflows grouped by their work packages.
        /// Open the modal page for filtering on workflows and call the callback
        /// with the resulting list of workflows.
        /// </summary>
        public static void ShowWorkflowFilterPage(TaskFilter filter, Action<FilterSelectionResult<APP_Workflow>> callback, Action closed = null)
        {
            // Work packages already on the filter take precedence over the full configuration
            // list. Each becomes a named group of its workflows, with the checked state taken from
            // the filter.
            var workPackages = (filter.WorkPackages ?? ProjectCache.Instance.TaskConfiguration.WorkPackages)?.Select(
                workPackage => new ViewModelSearchable<ListItem>.ItemGroup(
                    workPackage.Workflows.Select(workflow => new ListItem
                    {
                        Name = workflow.Name,
                        Checked = filter.Contains(workflow),
                        Data = workflow
                    })
                ) { Name = workPackage.Name }
                ).ToList();

            var configuration = FilterUtilities.PopupConfiguration;
            // Sorting is turned off so the groups and workflows keep their configured order.
            configuration.OrderBy = Common.ViewModels.SortType.None;

            var popup = new FilterPopupPage<APP_Workflow>(
                L.T("Workflows"),
                workPackages,
                configuration,
                callback,
                closed);
            if (workPackages?.Any() != true)
            {
                popup.ShowErrorStatus(L.T("No workflows"));
            }
            popup.ItemsSelected += FilterUtilities.FilterPopupPage_ItemsSelected<APP_Workflow>;
            popup.Popped += FilterUtilities.FilterPopupPage_Popped<APP_Workflow>;
            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(popup);
        }

        public static void ShowResponsibleFilterPage(IEnumerable<int> distinctResponsibleIDs, TaskFilter filter, Action<FilterSelectionResult<APP_AddressBookUser>> callback, Action closed = null)
        {
            // Reuses the shared user picker, restricted to the given responsible IDs and
            // pre-selecting the filter's current responsible users.
            FilterUtilities.ShowSelectUserPage(L.T("Responsible"), filter.Responsible, callback, closed, distinctResponsibleIDs);
        }

        public static List<int> GetDistinctResponsibleIDs(this IEnumerable<TaskCompactItem> tasks)
        {
            // Unassigned tasks are skipped and repeated IDs collapse; a null sequence gives null.
            return tasks?.Where(x => x.ResponsibleSiteUserID.HasValue).Select(x => x.ResponsibleSiteUserID.Value).Distinct().ToList();
        }

        public static IEnumerable<DocumentFile> ConvertReportAttachmentsToDocumentFiles(List<APP_TaskReportEntryAttachment> taskAttachments)
        {
            // The conversion is deferred, so each enumeration repeats the cache reads and builds
            // new file objects.
            return taskAttachments.Select(attachment =>
            {
                var link = FieldUtilities.GetURL(attachment.RemoteFileUrl);
                var isSoldUnitGalleryAttachment = attachment.AreaFileRevisionID.HasValue;
                // Only images that are not file-store gallery files become editable photo files,
                // built from cached bytes and tagged with the creation time.
                if (IsImage(link) && isSoldUnitGalleryAttachment == false) // isSoldUnitGalleryAttachment is not an AreaFileRevisionID
                {
                    var r = PhotoUtil.CreatePhotoFile(DataCache.Instance.Get(link));
                    r.Metadata = new KeyValuePair<string, string>("DateTimeOriginal", attachment.CreationDate?.ToCalbedexDateTimeString()).LYield();
                    r.IsDeletable = true;
                    r.IsEditable = true;
                    return r;
                }

                // Other files stay non-editable. Gallery files get the file-store overlay and no
                // bytes, while ordinary files get their cached bytes.
                return new DocumentFile
                {
                    Caption = attachment.Caption,
                    Data = FileStoreAttachment.From(attachment.AreaFileRevisionID),
                    IsDeletable = true,
                    IsEditable = false,
                    OriginalPath = link,
                    ThumbnailPath = attachment.ThumbnailUrl,
                    OverlayImage = isSoldUnitGalleryAttachment ? "FileStoreGray.png" : null,
                    FileBytes = !isSoldUnitGalleryAttachment ? DataCache.Instance.Get(link) : null
                };
            });
        }

        public static IEnumerable<DocumentFile> ConvertDailyLogAttachmentsToDocumentFiles(this List<APP_TaskReportEntryAttachment> dailyLogAttachments)
        {
            // Like the report conversion, but every file carries a `DailyLogAttachmentData` keyed
            // by the attachment ID. Images are built from URL and thumbnail instead of cached
            // bytes.
            return dailyLogAttachments.Select(attachment =>
            {
                var link = FieldUtilities.GetURL(attachment.RemoteFileUrl);
                var dailyLogData = new DailyLogAttachmentData(attachment.ID);
                var isSoldUnitGalleryAttachment = attachment.AreaFileRevisionID.HasValue;
                if (IsImage(link) && isSoldUnitGalleryAttachment == false) // isSoldUnitGalleryAttachment is not an AreaFileRevisionID
                {
                    var photofile = new PhotoFile(link, link, attachment.ThumbnailUrl)
                    {
                        Caption = attachment.Caption,
                        Metadata = new KeyValuePair<string, string>("DateTimeOriginal", attachment.CreationDate?.ToCalbedexDateTimeString()).LYield(),
                        IsDeletable = true,
                        IsEditable = true,
                        Data = dailyLogData
                    };
                    return photofile;
                }

                return new DocumentFile
                {
                    Caption = attachment.Caption,
                    Data = dailyLogData,
                    IsDeletable = true,
                    IsEditable = false,
                    OriginalPath = link,
                    ThumbnailPath = attachment.ThumbnailUrl,
                    OverlayImage = isSoldUnitGalleryAttachment ? "FileStoreGray.png" : null,
                    FileBytes = !isSoldUnitGalleryAttachment ? DataCache.Instance.Get(link) : null
                };
            });
        }

        private static bool IsImage(string url)
        {
            // Decides image handling from the file type derived from the URL; both image kinds
            // count.
            return FileUtilities.GetFileType(url) is FileType.Image or FileType.ImageNoMetadataSupport;
        }

        /// <summary>
        /// Converts a posted photo into a displayable file, either as a file-store or upload
        /// reference or from the raw bytes it carries.
        /// </summary>
        public static DocumentFile ToPhotoFile(this PostTaskPhoto p, APP_DraftData draftData, TaskOutboxPhoto taskOutboxPhoto)
        {
            DocumentFile r;

            if (p.AreaFileRevisionID != null || p.UploadID != null)
            {
                // A matching draft entry supplies the name and URLs, but a queued outbox photo
                // overrides it.
                var dataFile = draftData?.FileStoreFileData?.FirstOrDefault(f => f.AreaFileRevisionID == p.AreaFileRevisionID);
                if (taskOutboxPhoto != null)
                {
                    dataFile = new APP_DraftFileStoreFileInformation
                    {
                        Filename = taskOutboxPhoto.Caption,
                        DownloadURL3 = taskOutboxPhoto.DownloadUrl,
                        ThumbnailURL = taskOutboxPhoto.ThumbnailUrl
                    };
                }
                else if (dataFile == null)
                {
                    dataFile = new APP_DraftFileStoreFileInformation()
                    {
                        Filename = p.FileName,
                        DownloadURL3 = $"http://{Guid.NewGuid()}.com/{(string.IsNullOrWhiteSpace(p.FileName) ? ".png" : p.FileName)}",
                        ThumbnailURL = $"http://{Guid.NewGuid()}.com/{p.FileName}.png"
                    };
                }
                // Reference files are deletable but not editable, and are marked with the
                // file-store overlay.
                r = new DocumentFile
                {
                    Caption = dataFile.Filename,
                    OriginalPath = FieldUtilities.GetURL(dataFile.DownloadURL3),
                    ThumbnailPath = dataFile.ThumbnailURL,
                    IsDeletable = true,
                    IsEditable = false,
                    Data = FileStoreAttachment.From(p.AreaFileRevisionID, p.UploadID),
                    OverlayImage = "FileStoreGray.png"
                };
            }
            else
            {
                // A fresh GUID name with the posted extension decides the file type and gives
                // non-image files a unique temporary path.
                var fileName = $"{Guid.NewGuid()}.{p.Extension}";
                var fileType = FileUtilities.GetFileType(fileName);
                if (fileType is FileType.Image or FileType.ImageNoMetadataSupport)
                {
                    r = DependencyService.Get<IPhotoUtil>().CreatePhotoFile(p.Data);
                    r.Metadata = p.Metadata?.Select(e => new KeyValuePair<string, string>(e.Key, e.Value)).ToList();
                }
                else
                {
                    // Non-image bytes are written once into the document temp directory; an
                    // existing file at that path is left as is.
                    var finalPath = Path.Combine(DocumentFile.DocumentFileTempDirectoryPath, fileName);
                    if (!File.Exists(finalPath))
                    {
                        File.WriteAllBytes(finalPath, p.Data);
                    }

                    r = new DocumentFile
                    {
                        FileBytes = p.Data,
                        OriginalPath = finalPath,
                        Caption = !string.IsNullOrWhiteSpace(p.FileName) ? Path.GetFileNameWithoutExtension(p.FileName ?? string.Empty) + "." + p.Extension : string.Empty
                    };
                }
                // Files built from raw bytes, images or not, are both deletable and editable.
                r.IsDeletable = true;
                r.IsEditable = true;
            }
            return r;
        }
    }
}
