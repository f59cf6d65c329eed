/*
 * Backs the task filter popup by wrapping a TaskFilter. Each list setter writes to the filter and
 * raises change notifications for the display names read back from it, so the labels follow the
 * selection. Zone, room, building and level selections live in the base class, and Clear resets
 * them subject to the zone and building locks. The folder kinds in Filter.Filters drive CanAccept,
 * which UpdateFilter refreshes after changing them.
 */
using System.Collections.Generic;
using Common.Extensions;
using Common.Utilities;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    class TaskFilterMainViewModel : RegistrationListFilterMainViewModelBase<TaskFilter>
    {
        public TaskFilter Filter { get; private set; }

        /// <summary>
        /// Raises both WorkPackageName and WorkflowName, as the Workflows setter also does, so both
        /// labels re-read the filter after either list changes through SetWorkPackages or
        /// SetWorkflows.
        /// </summary>
        public List<APP_WorkPackage> WorkPackages
        {
            get => Filter.WorkPackages;
            set
            {
                Filter.SetWorkPackages(value);
                OnPropertyChanged(nameof(WorkPackageName));
                OnPropertyChanged(nameof(WorkflowName));
            }
        }

        public List<APP_Workflow> Workflows
        {
            get => Filter.Workflows;
            set
            {
                Filter.SetWorkflows(value);
                OnPropertyChanged(nameof(WorkflowName));
                OnPropertyChanged(nameof(WorkPackageName));
            }
        }

        public List<FilterTaskTemplate> Templates
        {
            get => Filter.Templates;
            set
            {
                Filter.Templates = value;
                OnPropertyChanged(nameof(TaskTypeName));
            }
        }

        public List<APP_AddressBookUser> Responsible
        {
            get => Filter.Responsible;
            set
            {
                Filter.Responsible = value;
                OnPropertyChanged(nameof(ResponsibleName));
            }
        }

        /// <summary>
        /// Write-only; the current sort is read through GetSortAccessory, which puts a checkmark on
        /// the option equal to Filter.Sort.
        /// </summary>
        public TaskSorting Sort
        {
            set => Filter.Sort = value;
        }

        public FormattedString WorkPackageName => Filter.WorkPackageName.GetDefaultValueFormattedString();

        public FormattedString WorkflowName => Filter.WorkflowName.GetDefaultValueFormattedString();

        public FormattedString TaskTypeName => Filter.TypeName.GetDefaultValueFormattedString();

        public FormattedString ResponsibleName => Filter.ResponsibleName.GetDefaultValueFormattedString();

        /// <summary>
        /// False when Filter or its Filters list is null, because the lifted comparison of null
        /// with 0 is false.
        /// </summary>
        public bool CanAccept => Filter?.Filters?.Count > 0;

        public APP_TaskFolderTypeEnum Folder { get; }

        public IEnumerable<int> DistinctResponsibleIDs { get; }

        public TaskFilterMainViewModel(TaskFilter filter, APP_TaskFolderTypeEnum folder, bool isZoneLocked, bool isBuildingLocked,
            IEnumerable<int> distinctResponsibleIDs) : base(filter, isZoneLocked, isBuildingLocked)
        {
            // A null filter is replaced by an empty TaskFilter in this class; the base constructor
            // still receives the argument as passed.
            Filter = filter ?? new TaskFilter();
            Folder = folder;
            DistinctResponsibleIDs = distinctResponsibleIDs;

            OnPropertyChanged(nameof(WorkPackageName));
            OnPropertyChanged(nameof(WorkflowName));
            OnPropertyChanged(nameof(TaskTypeName));
        }

        public AccessoryType GetSortAccessory(TaskSorting sort)
        {
            if (Filter.Sort == sort)
            {
                return AccessoryType.Checkmark;
            }

            return AccessoryType.None;
        }

        public void Clear()
        {
            // Zone and room reset only when zones are not locked, and the building only when
            // neither zones nor buildings are locked; the level always resets. Assigning through
            // the properties raises their notifications. Folder kinds and sort are left as they
            // are.
            if (!IsZoneLocked)
            {
                ZoneSelectionType = FilterSelectionType.ShowAll;
                Zones = null;

                RoomSelectionType = FilterSelectionType.ShowAll;
                Rooms = null;

                if (!IsBuildingLocked)
                {
                    BuildingSelectionType = FilterSelectionType.ShowAll;
                    Building = null;
                }
            }

            LevelSelectionType = FilterSelectionType.ShowAll;
            Level = null;

            WorkPackages = null;
            Workflows = null;
            Responsible = null;
            Templates = null;
        }

        /// <summary>
        /// Applies the same value to each listed folder kind, then notifies CanAccept once at the
        /// end.
        /// </summary>
        public void UpdateFilter(bool value, List<FolderFilterKindEnum> folders)
        {
            foreach (var folder in folders)
            {
                Filter.UpdateFilter(value, folder);
            }

            OnPropertyChanged(nameof(CanAccept));
        }

        public bool IsFilterSelected(FolderFilterKindEnum folder)
        {
            return Filter.Filters.Contains(folder);
        }
    }
}
