/*
 * Maps task folder filter kinds to a display order and to localized labels, and decides whether a
 * folder is too large for offline download. It also builds the sorted filter list from the
 * project's cached folder set. GetFilterFolders flattens every cached folder's filters and orders
 * them with SortOrder, so changing the numbers there reorders the folder list.
 */
using Common.Utilities;
using Field.Caching;
using Field.Service;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.Utilities
{
    public static class TaskFolderTypeUtilities
    {
        /// <summary>
        /// Lower numbers come first, and Completed (4) sorts before AwaitingApproval (5) even
        /// though it is listed after it. Unlisted kinds, such as Archived or the closed-RFI
        /// folders, get int.MaxValue and land at the end. OrderBy is stable, so those keep their
        /// original relative order.
        /// </summary>
        public static int SortOrder(FolderFilterKindEnum folder)
        {
            switch (folder)
            {
                case FolderFilterKindEnum.UnifiedInbox:
                    return 0;
                case FolderFilterKindEnum.Inbox:
                    return 1;
                case FolderFilterKindEnum.Ongoing:
                    return 2;
                case FolderFilterKindEnum.Rejected:
                    return 3;
                case FolderFilterKindEnum.AwaitingApproval:
                    return 5;
                case FolderFilterKindEnum.Completed:
                    return 4;
                case FolderFilterKindEnum.ApprovedFollowup:
                    return 6;
                case FolderFilterKindEnum.Approved:
                    return 7;
                case FolderFilterKindEnum.Discontinued:
                    return 8;
                case FolderFilterKindEnum.All:
                    return 9;
                default:
                    //Folders for issues that are close via approve/reject
                    return int.MaxValue;
            }
        }

        public static string ToPrettyName(FolderFilterKindEnum folder)
        {
            //Check the current project to see if this is a isSoldUnit project
            var currentProject = UserCache.Instance.ProjectItemCache.CurrentProject;
            // The current project is read from the user cache on every call. With no current
            // project the sold-unit flag is false.
            var isSoldUnitProject = currentProject?.IsSoldUnitProject ?? false;

            switch (folder)
            {
                case Field.Service.FolderFilterKindEnum.Undefined:
                    return "Undefined";
                case Service.FolderFilterKindEnum.UnifiedInbox:
                    return L.T("Inbox (folder)");
                case Service.FolderFilterKindEnum.Inbox:
                    return L.T("New (folder)", L.T("New"));
                case Service.FolderFilterKindEnum.Ongoing:
                    return L.T("Ongoing (folder)");
                case Service.FolderFilterKindEnum.Rejected:
                    return L.T("Rejected (folder)");
                case Service.FolderFilterKindEnum.ApprovedClosedRfi:
                    return L.T("Approved");
                case Service.FolderFilterKindEnum.RejectedClosedRfi:
                    return L.T("Rejected, closed (plural)");
                case Service.FolderFilterKindEnum.Discontinued:
                    return L.T("Discontinued (plural)", "Discontinued");
                case Service.FolderFilterKindEnum.AwaitingApproval:
                    return L.T("Awaiting approval (folder)");
                case Service.FolderFilterKindEnum.Completed:
                    return L.T("Reported ready (folder)");
                case Service.FolderFilterKindEnum.ApprovedFollowup:
                    return L.T("Approved followup (folder)");
                case Service.FolderFilterKindEnum.Approved:
                    return L.T("Approved (folder)");
                case Service.FolderFilterKindEnum.Archived:
                    return L.T("Archived (plural)");
                case Service.FolderFilterKindEnum.All:
                    // All is the only folder whose label changes for sold-unit projects.
                    if(isSoldUnitProject)
                        return L.T("All issues (folder)", "All issues");

                    return L.T("All (folder)");
                case Service.FolderFilterKindEnum.AnswerRequired:
                    return L.T("Answer required");
                default:
                    // Unmapped kinds fall back to the enum member name, untranslated.
                    return folder.ToString();
            }
        }

        /// <summary>
        /// The limit is a number read through L.T. If it is missing or not an integer the limit
        /// becomes int.MaxValue and no folder counts as fat. With a limit of 500, 501 tasks is fat
        /// and 500 is not. UnifiedInboxAttachedFilter is never fat, whatever its count.
        /// </summary>
        public static bool IsFatFolder(this Service.APP_TaskFolderTypeEnum folder, int taskCount)
        {
            if (!int.TryParse(L.T("app_offline_task_folder_download_limit"), out var tasksLimit))
                tasksLimit = int.MaxValue;

            return taskCount > tasksLimit && folder != Service.APP_TaskFolderTypeEnum.UnifiedInboxAttachedFilter;
        }

        public static List<FolderFilterKindEnum> GetFilterFolders()
        {
            // If the cached folder list is null, an empty list is returned rather than null.
            return ProjectCache.Instance.TaskFolder.Folders?
                .SelectMany(folder => folder.Filters)?
                .OrderBy(SortOrder)
                .ToList() ?? new List<Service.FolderFilterKindEnum>();
        }

    }
}
