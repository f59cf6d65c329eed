/*
 * Holds a task list filter and decides, per task or draft, whether the item passes. The filter
 * covers selected templates, work packages, workflows, responsible users, folder kinds, search
 * text and sort order. For the list-based criteria a null list means no restriction and a non-null
 * list means the item must match one entry, while location checks come from the base class.
 * SetWorkflows and SetWorkPackages keep those two selections consistent, reading work packages
 * from the project cache. Clone gives the copy its own lists, so adding or removing entries in one
 * filter leaves the other unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using FC = Field.Service.FolderFilterKindEnum;

namespace Field.Models
{
    public class TaskFilter : RegistrationFilterBase, IItemFilter<TaskCompactItem>
    {
        public List<FilterTaskTemplate> Templates { get; set; }
        public List<APP_WorkPackage> WorkPackages { get; set; }
        public List<APP_Workflow> Workflows { get; set; }
        public List<APP_AddressBookUser> Responsible { get; set; }
        /// <summary>
        /// Starts empty. NoFolders, HasFolder, AddFilter and RemoveFilter use it without a null
        /// check, so it must stay non-null.
        /// </summary>
        public List<FC> Filters { get; set; } = new List<FC>();
        public string SearchText { get; set; }
        public TaskSorting Sort { get; set; }
        /// <summary>
        /// With no folder kind selected, IsFiltering reports false whatever else is set.
        /// </summary>
        public bool NoFolders => !Filters.Any();
        public bool IncludeDrafts { get; set; }

        public bool ShowDrafts
        {
            get
            {
                if (IncludeDrafts)
                {
                    return true;
                }

                return Filters?.Contains(FC.All) ?? false;
            }
        }

        public string WorkPackageName
        {
            get { return WorkPackages.GetListLabel(e => e.Name); }
        }

        public string WorkflowName
        {
            get { return Workflows.GetListLabel(e => e.Name); }
        }

        public string TypeName
        {
            get { return Templates.GetListLabel(e => e.Name); }
        }

        public string ResponsibleName
        {
            get { return Responsible.GetListLabel(e => e.Name); }
        }

        /// <summary>
        /// A null list counts as zero; GetPrettyDescription sums these counts.
        /// </summary>
        public int WorkPackageCount => WorkPackages?.Count ?? 0;
        public int WorkflowCount => Workflows?.Count ?? 0;
        public int ResponsibleCount => Responsible?.Count ?? 0;
        public int TypeCount => Templates?.Count ?? 0;

        /// <summary>
        /// Every criterion must pass, and &amp;&amp; stops at the first one that fails.
        /// </summary>
        public bool IncludeItem(TaskCompactItem item)
        {
            return HasTemplate(item.TypeID, item.IsManagedHoldPointsChecklist) &&
                   HasSearchString(item) &&
                   HasFolder(item) &&
                   HasZone(item.Location, null) &&
                   HasBuilding(item.Location, null) &&
                   HasWorkPackage(item.WorkPackageID) &&
                   HasWorkflow(item.WorkflowID) &&
                   HasResponsible(item.ResponsibleSiteUserID) &&
                   HasLevel(item.Location, null) &&
                   HasRoom(item.Location, null) &&
                   IsReadOnlyTaskAndFilterShowsAll(item);
        }

        /// <summary>
        /// Drafts skip the search, folder and observer checks. The hold point flag keeps its
        /// default of false, so a hold point entry in Templates never matches a draft.
        /// </summary>
        public bool IncludeItem(APP_Draft item)
        {
            return HasTemplate(item.TypeID) &&
                   HasZone(item.Location, null) &&
                   HasBuilding(item.Location, null) &&
                   HasLevel(item.Location, null) &&
                   HasRoom(item.Location, null) &&
                   HasWorkPackage(item.WorkPackageID) &&
                   HasWorkflow(item.WorkflowID) &&
                   HasResponsible(item.ResponsibleSiteUserID);
        }

        /// <summary>
        /// Checks only building and level and ignores every other criterion.
        /// </summary>
        public bool IncludeItemWithBuildingAndLevel(TaskCompactItem item)
        {
            return HasBuilding(item.Location, null) && HasLevel(item.Location, null);
        }

        private bool HasWorkPackage(int? workPackageID)
        {
            // Any selected workflow makes this check pass outright, which leaves the decision to
            // HasWorkflow. Otherwise a null list passes, and an empty list fails because Any gives
            // false and false != false is false.
            return WorkflowCount > 0 || WorkPackages?.Any(workPackage => workPackage.ID == workPackageID) != false;
        }

        private bool HasWorkflow(int? workflowID)
        {
            // A null list passes; an empty list rejects every item.
            return Workflows?.Any(workflow => workflow.ID == workflowID) != false;
        }

        private bool HasTemplate(int typeID, bool isHoldPointChecklist = false)
        {
            // The hold point entry matches on the item's hold point flag, and other entries
            // compare type IDs. Example: Templates = [HoldPointChecklist] keeps only items whose
            // flag is true.
            return Templates?.Any(template => 
                template.IsHoldPointChecklist ? isHoldPointChecklist : (typeID == template.Template.TypeID)) != false;
        }

        private bool HasResponsible(int? responsibleSiteUserID)
        {
            return Responsible?.Any(user => responsibleSiteUserID == user.SiteUserID) != false;
        }

        private bool HasSearchString(TaskCompactItem item)
        {
            // Null or empty search text passes; otherwise the words are matched against five text
            // fields of the task.
            return string.IsNullOrEmpty(SearchText) ||
                   CalbedexUtil.ContainsWords(SearchText,
                                           item.TaskTitle,
                                           item.IdentificationField,
                                           item.WorkPackageName,
                                           item.ResponsibleCompany,
                                           item.ResponsibleName);
        }

        private bool HasFolder(TaskCompactItem item)
        {
            // An item whose folder is the enum default always passes. Other items need their own
            // folder kind or All in Filters.
            return item.Folder == default(FC) ||
                   Filters.Contains(item.Folder) ||
                   Filters.Contains(FC.All);
        }

        private bool IsReadOnlyTaskAndFilterShowsAll(TaskCompactItem item)
        {
            // Items flagged as visible through observer status pass only when All is selected.
            return !item.IsVisibleDueToObserverStatus || Filters.Contains(FC.All);
        }

        public bool IsFiltering(bool excludeFolder = false)
        {
            // Example: with Filters empty and SearchText "pump", the result is false, because the
            // folder test comes first.
            return !NoFolders &&
                   (WorkPackages?.Any() == true ||
                   Workflows?.Any() == true ||
                   Templates?.Any() == true ||
                   !string.IsNullOrEmpty(SearchText) || base.IsFiltering());
        }

        /// <summary>
        /// A selection equal to the current one in any order changes nothing. When no work packages
        /// are chosen, a non-empty selection fills WorkPackages with the cached packages of those
        /// workflows. An empty list is stored as null, so it means no restriction instead of
        /// matching nothing.
        /// </summary>
        public void SetWorkflows(List<APP_Workflow> workflows)
        {
            if (Workflows.UnorderedEqual(workflows))
            {
                return;
            }

            Workflows = workflows;

            if (Workflows == null)
            {
                return;
            }

            // This query is deferred and only runs inside the Where below.
            var selectedWorkPackageIds = Workflows.Select(selected => selected.WorkPackageID);

            if (WorkPackages == null && Workflows.Any())
            {
                WorkPackages = ProjectCache.Instance.TaskConfiguration.WorkPackages
                                           .Where(x => selectedWorkPackageIds.Contains(x.ID)).ToList();
            }

            if (!Workflows.Any())
            {
                Workflows = null;
            }
        }

        /// <summary>
        /// Clearing work packages also clears workflows. Otherwise, workflows whose package was
        /// deselected are dropped. Example: workflows in packages 1 and 2 with new packages [1]
        /// leave only the package-1 workflows, and an empty result becomes null.
        /// </summary>
        public void SetWorkPackages(List<APP_WorkPackage> workPackages)
        {
            if (WorkPackages.UnorderedEqual(workPackages))
            {
                return;
            }

            WorkPackages = workPackages;

            if (WorkPackages == null)
            {
                Workflows = null;
                return;
            }

            if (Workflows == null)
            {
                return;
            }

            var selectedIds = WorkPackages.Select(selected => selected.ID);

            Workflows = Workflows.Where(workFlow => selectedIds.Contains(workFlow.WorkPackageID)).ToList();

            if (!Workflows.Any())
            {
                Workflows = null;
            }
        }

        /// <summary>
        /// Applies the same add or remove to each kind in turn; a null list throws in foreach.
        /// </summary>
        public void UpdateFilters(bool addFilters, List<FolderFilterKindEnum> filters)
        {
            foreach (var filter in filters)
            {
                UpdateFilter(addFilters, filter);
            }
        }

        public void UpdateFilter(bool addFilter, FolderFilterKindEnum filter)
        {
            if (addFilter)
            {
                AddFilter(filter);
            }
            else
            {
                RemoveFilter(filter);
            }
        }

        /// <summary>
        /// Adds the folder kinds of the cached folder definition. A missing folder or filter list
        /// adds nothing.
        /// </summary>
        public void AddFromFolder(APP_TaskFolderTypeEnum folder)
        {
            ProjectCache.Instance.TaskFolder.GetTaskFolder(folder)?.Filters?.ForEach(AddFilter);
        }

        /// <summary>
        /// Keeps Filters free of duplicates, so a single Remove takes a kind out completely.
        /// </summary>
        public void AddFilter(FolderFilterKindEnum filter)
        {
            if (!Filters.Contains(filter))
            {
                Filters.Add(filter);
            }
        }

        public void RemoveFilter(FolderFilterKindEnum filter)
        {
            // List.Remove does nothing when the kind is absent.
            Filters.Remove(filter);
        }

        public SortType GetSortOrder()
        {
            // Every sort other than by deadline maps to last modified.
            return Sort == TaskSorting.SortByDeadline ? SortType.ByDeadLine : SortType.ByLastModified;
        }

        /// <summary>
        /// Each list is copied into a new list, but the elements inside are shared. The base
        /// class's location selections are copied along with the lists.
        /// </summary>
        public IItemFilter<TaskCompactItem> Clone()
        {
            return new TaskFilter
            {
                WorkPackages = WorkPackages?.ToList(),
                Workflows = Workflows?.ToList(),
                Responsible = Responsible?.ToList(),
                SearchText = SearchText,
                Sort = Sort,
                Templates = Templates?.ToList(),
                Filters = Filters?.ToList(),
                Zones = Zones?.ToList(),
                Building = Building,
                Level = Level,
                Rooms = Rooms?.ToList(),
                BuildingSelectionType = BuildingSelectionType,
                LevelSelectionType = LevelSelectionType,
                ZoneSelectionType = ZoneSelectionType,
                RoomSelectionType = RoomSelectionType
            };
        }

        /// <summary>
        /// Sums all selection counts. Zero gives an empty string, and more than three gives the
        /// translated word "filtered". Example: one building plus two work packages gives 3, so the
        /// names are listed.
        /// </summary>
        public string GetPrettyDescription() // ToString should not return a "nice string"
        {
            int count = WorkPackageCount + TypeCount + WorkflowCount + ZoneCount + ResponsibleCount +
                        BuildingCount + LevelCount + RoomCount;
            
            if (count == 0)
            {
                return ""; // empty string
            }

            if (count > 3)
            {
                return "filtered".T();
            }

            var strComma = ", ";

            var workPackageNames = CalbedexUtil.Join(strComma,
                WorkPackages?.Select(x => x.Name));
                
            var workflows = CalbedexUtil.Join(strComma, 
                Workflows?.Select(x => x.Name));
                
            var taskTypes = CalbedexUtil.Join(strComma,
                Templates?.Select(x => x.Name));
            var building = BuildingCount != 0 ? BuildingName : "";
            var level = LevelCount != 0 ? LevelName : "";
            var zones = ZoneCount != 0 ? ZoneNames : "";
            var rooms = RoomCount != 0 ? RoomNames : "";

            var responsibles = CalbedexUtil.Join(strComma,
                Responsible?.Select(x => x.Name));


            // Joins the parts in a fixed order: building, level, rooms, zones, types, work
            // packages, workflows, responsible.
            return CalbedexUtil.Join(strComma, 
                new[] { building, level, rooms, zones, taskTypes, workPackageNames, workflows, responsibles });
        }

        /// <summary>
        /// Returns only the folder kinds, joined by commas without spaces; display text comes from
        /// GetPrettyDescription.
        /// </summary>
        public override string ToString()
        {
            var res = "";
            if (Filters != null)
            {
                res += string.Join(",", Filters);
            }

            return res;
        }

        /// <summary>
        /// Matches by ID; a null Workflows list gives false.
        /// </summary>
        public bool Contains(APP_Workflow workflow)
        {
            return Workflows?.Any(wf => wf.ID == workflow.ID) == true;
        }
    }
}
