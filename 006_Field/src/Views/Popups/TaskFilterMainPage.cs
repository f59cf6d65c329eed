/*
 * Lets the user build a TaskFilter for one task folder. It offers multi-select pickers for work
 * packages, workflows, responsible people and task types, plus a location section from the base
 * class, three sort options, per-folder filter switches and a clear section. Every entry writes
 * into TaskFilterMainViewModel. The accept button runs OKHandler, which checks ViewModel.CanAccept
 * before raising FilterSelected with the view model's filter. The sort entries and the folder
 * section are kept in fields because ChangeSort and Clear update them after GetListItems has built
 * the list, so GetListItems must run before either of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Controls.Form;
using System.Threading.Tasks;
using Common.Utilities;
using Common.Controls;
using Field.Models;
using Field.Caching;
using Field.Service;
using Common.Translations;
using Field.ViewModels.Popups;
using Field.Utilities;
using Common.ViewModels;
using Common.Controls.Form.Entries;

namespace Field.Views.Popups
{
    class TaskFilterMainPage : RegistrationListFilterMainPageBase<TaskFilter>
    {
        /// <summary>
        /// Hides the base ViewModel with the task-specific type; this is null if the base holds
        /// another view model.
        /// </summary>
        new TaskFilterMainViewModel ViewModel => base.ViewModel as TaskFilterMainViewModel;
        NavigateFormEntry SortChangeEntry;
        NavigateFormEntry SortDeadlineEntry;
        NavigateFormEntry SortByCreatedDateEntry;
        FormSection taskFolderSection;

        public event EventHandler<TaskFilter> FilterSelected;

        public TaskFilterMainPage(TaskFilter filter, APP_TaskFolderTypeEnum folder, bool zoneIsStatic, bool isBuildingLocked, IEnumerable<int> distinctResponsibleIDs)
            : base(new TaskFilterMainViewModel(filter, folder, zoneIsStatic, isBuildingLocked, distinctResponsibleIDs))
        {
            // Replaces the accept command so that the CanAccept check runs before AcceptHandler.
            AcceptButton.Command = new ClickCommand(OKHandler);
        }

        protected override List<FormSection> GetListItems()
        {
            // Built first and kept in a field, because Clear resets its switches later.
            taskFolderSection = GetFolderFilters();

            SortChangeEntry = new NavigateFormEntry(L.T("Sort by last change"), "")
            {
                CellAccessory = ViewModel.GetSortAccessory(TaskSorting.SortByLastChange),
                Clicked = () => ChangeSort(TaskSorting.SortByLastChange)
            };

            SortDeadlineEntry = new NavigateFormEntry(L.T("Sort by deadline"), "")
            {
                CellAccessory = ViewModel.GetSortAccessory(TaskSorting.SortByDeadline),
                Clicked = () => ChangeSort(TaskSorting.SortByDeadline)
            };

            SortByCreatedDateEntry = new NavigateFormEntry(L.T("Sort by creation date"), "")
            {
                CellAccessory = ViewModel.GetSortAccessory(TaskSorting.SortByCreatedDate),
                Clicked = () => ChangeSort(TaskSorting.SortByCreatedDate)
            };

            var result = new List<FormSection>();
            result.Add(new FormSection()
            {
                Title = "",
                Children = new List<FormEntry>
                {
                    new NavigateMultiLineFormEntry(ViewModel, "WorkPackageName")
                    {
                        Label = L.T("Work packages"),
                        Clicked = SelectWorkPackage
                    },
                    new NavigateMultiLineFormEntry(ViewModel, "WorkflowName")
                    {
                        Label = L.T("Workflows"),
                        Clicked = SelectWorkflow
                    },
                    new NavigateMultiLineFormEntry(ViewModel, "ResponsibleName")
                    {
                        Label = L.T("Responsible"),
                        Clicked = SelectResponsible
                    },
                    new NavigateMultiLineFormEntry(ViewModel, "TaskTypeName", "ShowType")
                    {
                        Label = L.T("Task types"),
                        Clicked = SelectType
                    },
                }
            });

            result.Add(GetLocationFilterSection());
            result.Add(new FormSection
            {
                Title = "",
                Children = new List<FormEntry>
                {
                    SortChangeEntry,
                    SortDeadlineEntry,
                    SortByCreatedDateEntry
                }
            });

            // Sections appear in this order: pickers, location, sorting, folder switches, clear.
            result.Add(taskFolderSection);
            result.Add(GetClearSection());
            return result;
        }

        FormSection GetFolderFilters()
        {
            // The switches come from the cached definition of the folder the page was opened for.
            var folder = ProjectCache.Instance.TaskFolder.GetTaskFolder(ViewModel.Folder);
            // ApprovedClosedRfi never gets its own switch. In the Closed folder the Approved
            // switch carries both Approved and ApprovedClosedRfi in its DataObject, so one tap
            // toggles both; in other folders each switch carries only its own kind.
            var folderFilters = folder.Filters.Where(f => f != FolderFilterKindEnum.ApprovedClosedRfi).Select(f =>
            {
                var folderFilter = GetFolderFilterEntry(f);
                var filters = new List<FolderFilterKindEnum> { f };
                if (folder.FolderType == APP_TaskFolderTypeEnum.Closed && f == FolderFilterKindEnum.Approved) filters.Add(FolderFilterKindEnum.ApprovedClosedRfi);
                folderFilter.DataObject = filters;
                folderFilter.ValueChanged += FolderFilterEntry_ValueChanged;
                return (FormEntry)folderFilter;
            });
            // Visibility uses the full filter count, taken before ApprovedClosedRfi is removed.
            // For example, a Closed folder with [Approved, ApprovedClosedRfi] has a count of 2, so
            // the section shows with a single Approved switch. ToList runs the lazy Select once,
            // so each entry gets exactly one handler.
            return new FormSection { Title = "", Visible = (folder.Filters.Count > 1), Children = folderFilters.ToList() };
        }

        private void FolderFilterEntry_ValueChanged(object sender, bool b)
        {
            // Reads back the kind list stored by GetFolderFilters and applies the switch state to
            // every kind in it.
            var folderFilters = (List<FolderFilterKindEnum>)((FormEntry)sender).DataObject;
            ViewModel.UpdateFilter(b, folderFilters);
        }

        BoolFormEntry GetFolderFilterEntry(FolderFilterKindEnum folderFilter)
        {
            return new BoolFormEntry
            {
                Label = TaskFolderTypeUtilities.ToPrettyName(folderFilter),
                Image = RegistrationUtilities.FolderToImage(folderFilter),
                ImageTintColor = RegistrationUtilities.IconColor(folderFilter),
                Value = ViewModel.IsFilterSelected(folderFilter)
            };
        }

        private void SelectType()
        {
            // Each picker opens with the current selection, and its callback overwrites the
            // matching view model list with SelectedItems. The workflow and responsible pickers
            // receive the whole filter instead of a list.
            TaskUtilities.ShowSelectTaskTypePage(ViewModel.Templates, (filterResultTemplates) =>
            {
                ViewModel.Templates = filterResultTemplates.SelectedItems;
            });
        }

        private void SelectWorkPackage()
        {
            TaskUtilities.ShowSelectWorkPackagePage(ViewModel.WorkPackages, (filterResultWorkPackages) =>
            {
                ViewModel.WorkPackages = filterResultWorkPackages.SelectedItems;
            });
        }

        private void SelectWorkflow()
        {
            TaskUtilities.ShowWorkflowFilterPage(ViewModel.Filter, (filterResultWorkflows) =>
            {
                ViewModel.Workflows = filterResultWorkflows.SelectedItems;
            });
        }

        private void SelectResponsible()
        {
            TaskUtilities.ShowResponsibleFilterPage(ViewModel.DistinctResponsibleIDs, ViewModel.Filter, (filterResultResponsible) =>
            {
                ViewModel.Responsible = filterResultResponsible.SelectedItems;
            });
        }

        private async void OKHandler()
        {
            // When CanAccept is false, an alert is shown and FilterSelected is not raised, so the
            // popup stays open.
            if (!ViewModel.CanAccept)
            {
                await DisplayAlert(L.T("Select one or more folders to show tasks on the list."), null, L.T("OK"));
                return;
            }

            AcceptHandler();
        }

        /// <summary>
        /// All three accessories are recomputed, not just the tapped one, so every sort entry
        /// reflects the new Sort value, including the one chosen before.
        /// </summary>
        void ChangeSort(TaskSorting sort)
        {
            ViewModel.Sort = sort;
            SortChangeEntry.CellAccessory = ViewModel.GetSortAccessory(TaskSorting.SortByLastChange);
            SortDeadlineEntry.CellAccessory = ViewModel.GetSortAccessory(TaskSorting.SortByDeadline);
            SortByCreatedDateEntry.CellAccessory = ViewModel.GetSortAccessory(TaskSorting.SortByCreatedDate);
        }

        protected override void Clear()
        {
            ViewModel.Clear();

            // When the folder section is hidden, its switches are left as they are; otherwise
            // every folder switch is set to true after the view model clears.
            if (!taskFolderSection.Visible)
                return;
            foreach (var entry in taskFolderSection.Children ?? new List<FormEntry>())
                if (entry is BoolFormEntry folderFilter) folderFilter.Value = true;
        }

        protected override void AcceptHandler()
        {
            // Reached from OKHandler once CanAccept holds; the argument is the view model's
            // current filter.
            FilterSelected?.Invoke(this, ViewModel.Filter);
        }
    }
}
