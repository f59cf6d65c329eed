/*
 * Lists checklist folders in titled sections, one on/off entry per folder, and reports the
 * selection when the page goes away. The view model is seeded with the folders already selected,
 * supplies the groups and records each toggle through Update. When the view model raises
 * ChecklistFolderReady, SetListItems rebuilds the sections through GetListItems. On disappearing,
 * ChecklistsSelected carries a copy of the selection.
 */
using Common.Controls.Form;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.ViewModels.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    class OfflineChecklistsPage : TablePage
    {
        public event EventHandler<OfflineChecklistResult> ChecklistsSelected;
        OfflineChecklistsViewModel ViewModel;

        public OfflineChecklistsPage(List<APP_ChecklistFolder> selectedItems)
        {
            ViewModel = new OfflineChecklistsViewModel(selectedItems);
            BindingContext = ViewModel;
            // This subscription is removed in DisposePage.
            ViewModel.ChecklistFolderReady += ViewModel_ChecklistReady;
        }

        protected override List<FormSection> GetListItems()
        {
            List<FolderGroup> list = ViewModel.GetListItems();

            var sections = new List<FormSection>();
            foreach (var listItem in list)
            {
                // Each section's visibility is bound to the view model's ShowList property.
                FormSection section = new FormSection(ViewModel, nameof(OfflineChecklistsViewModel.ShowList))
                {
                    Title = listItem.Title
                };

                foreach (var item in listItem)
                {
                    BoolFormEntry checkListEntry = new BoolFormEntry()
                    {
                        Label = item.Name,
                        Value = ViewModel.ItemIsSelected(item.ChecklistFolder),
                        DataObject = item.ChecklistFolder
                    };
                    checkListEntry.ValueChanged += BoolFormEntry_ValueChanged;
                    section.Children.Add(checkListEntry);
                }
                sections.Add(section);
            }

            // The empty message waits until the cache reports its data loaded, so an empty list
            // during loading is not shown as having no checklists.
            if (ProjectCache.Instance.ChecklistFolder.DataLoaded && !sections.Any())
                ShowNoDataMessage();

            return sections;
        }

        private void BoolFormEntry_ValueChanged(object sender, bool boolValue)
        {
            var folder = (APP_ChecklistFolder)((FormEntry)sender).DataObject;
            ViewModel.Update(folder, boolValue);
        }

        private void ShowNoDataMessage()
        {
            ViewModel.NoDataText = L.T("No checklists");
            ViewModel.NoData = true;
            ViewModel.SetStatusChanged();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This fires on every disappearance, not just on a confirm. ToList gives subscribers a
            // separate list, and Checklists is null when SelectedItems is null.
            ChecklistsSelected?.Invoke(this, new OfflineChecklistResult
            {
                Checklists = ViewModel.SelectedItems?.ToList()
            });
        }

        private void ViewModel_ChecklistReady(object sender, EventArgs e)
        {
            // Rebuilds every section once the view model reports the folders are ready.
            SetListItems();
        }

        protected override void DisposePage()
        {
            base.DisposePage();
            ViewModel.ChecklistFolderReady -= ViewModel_ChecklistReady;
        }
    }

    public class OfflineChecklistResult
    {
        public List<APP_ChecklistFolder> Checklists;
    }
}
