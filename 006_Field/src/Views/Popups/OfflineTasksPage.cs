/*
 * Shows task folders as checkboxes and reports the selection when the page goes away. SetListItems
 * rebuilds the rows whenever the view model raises TaskFolderReady. A toggled row is handled by
 * Selection_Changed, which refuses folders judged too large and otherwise updates the view model.
 * OnDisappearing raises TasksSelected with null when IncludeAll is set, and otherwise with
 * SelectedItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls.Form;
using Common.Utilities;
using Common.Views;
using System.ComponentModel;
using Common;
using Field.Service;
using Field.Utilities;

using Xamarin.Essentials;
using Xamarin.Forms;
using Field.ViewModels.Popups;

namespace Field.Views.Popups
{
    class OfflineTasksPage : TablePage
    {
        OfflineTasksViewModel ViewModel;
        public event EventHandler<List<APP_TaskFolder>> TasksSelected;

        public OfflineTasksPage(List<APP_TaskFolder> folders)
        {
            ViewModel = new OfflineTasksViewModel(folders);
            BindingContext = ViewModel;

            // DisposePage removes this handler.
            ViewModel.TaskFolderReady += ViewModel_TaskFolderReady;
        }

        protected override List<FormSection> GetListItems()
        {
            var tasks = new FormSection();

            foreach (var item in ViewModel.GetListItems())
            {
                var entry = new BoolFormEntry()
                {
                    Label = item.Name,
                    Value = ViewModel.ItemIsSelected(item.TaskFolder),
                    Image = item.TaskFolderType.FolderToImage(),
                    ImageTintColor = item.TaskFolderType.IconColor(),
                    DataObject = item
                };
                entry.ValueChanged += Entry_ValueChanged;
                tasks.Children.Add(entry);
            }

            return new List<FormSection>() { tasks };
        }

        void Entry_ValueChanged(object sender, bool selected)
        {
            var entry = (BoolFormEntry)sender;
            // Each entry carries its FolderItem as DataObject, as set in GetListItems.
            var folder = (FolderItem)entry.DataObject;

            Selection_Changed(entry, selected, folder);
        }

        private async void Selection_Changed(BoolFormEntry entry, bool isSelected, FolderItem folder)
        {
            // Only selecting is checked against the size limit; deselecting a folder goes straight
            // to Update.
            if (isSelected && TaskFolderTypeUtilities.IsFatFolder(folder.TaskFolder.FolderType, folder.TaskFolder.Count))
            {
                await DisplayAlert(L.T("Too many tasks"), L.T("This folder cannot be downloaded to offline because it contains too many tasks."), L.T("OK"));

                // Unchecks the row after the alert, and Update is not called for this selection.
                entry.Value = false;
            }
            else
            {
                ViewModel.Update(folder.TaskFolder, isSelected);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Sends null instead of a list when IncludeAll is set.
            TasksSelected?.Invoke(this, ViewModel.IncludeAll ? null : ViewModel.SelectedItems);
        }

        private void ViewModel_TaskFolderReady(object sender, EventArgs e)
        {
            SetListItems();
        }

        protected override void DisposePage()
        {
            base.DisposePage();
            ViewModel.TaskFolderReady -= ViewModel_TaskFolderReady;
        }
    }
}
