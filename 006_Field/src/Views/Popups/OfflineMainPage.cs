/*
 * Main offline-preparation screen. Three rows open sub-pages for task folders, checklist folders
 * and drawings, and a red button clears cached offline data. Each sub-page is pushed with a copy
 * of the current selection from OfflineMainViewModel and reports back through an event. That
 * event's handler unsubscribes itself and stores a new copy in the view model. The Download button
 * follows DownloadEnabled; accepting it checks connectivity and oversized task folders before
 * showing an ActivityPopupPage for OfflineDownloadViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Service;
using Field.Utilities;
using Field.ViewModels.Popups;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    class OfflineMainPage : TablePage
    {
        OfflineMainViewModel ViewModel;

        /// <summary>
        /// Set to true only after ClearCache has finished; it stays false if the user cancels the
        /// confirmation.
        /// </summary>
        public bool HasClearedOfflineData = false;

        public OfflineMainPage()
        {
            ViewModel = new OfflineMainViewModel();
            BindingContext = ViewModel;

            AddOKCancelButtons(L.T("Download"));
            TableFooterText = L.T("offline_mode_warning", "Large amounts of data will be downloaded, and it is recommended to use Wi-Fi during the data transfer.");
            // The accept button's enabled state follows DownloadEnabled, and AcceptHandler checks
            // the same flag again before doing anything.
            AcceptButton.SetBinding(Common.Controls.ExtendedToolbarItem.IsEnabledProperty, "DownloadEnabled");
        }

        protected override List<FormSection> GetListItems()
        {
            var sections = new List<FormSection>();

            sections.Add(new FormSection()
            {
                Children = new List<FormEntry>()
                {
                    new NavigateMultiLineFormEntry(ViewModel, "TaskFoldersLabel", "ShowTasks")
                    {
                        Label = L.T("Tasks"),
                        Clicked = TasksClickHandler
                    },
                    new NavigateMultiLineFormEntry(ViewModel, "ChecklistFoldersLabel", "ShowChecklists")
                    {
                        Label = L.T("Checklists"),
                        Clicked = ChecklistsClickHandler
                    },
                }
            });

            sections.Add(new FormSection()
            {
                Children = new List<FormEntry>()
                {
                    new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.BuildingsLabel), null)
                    {
                        Label = L.T("Drawings"),
                        Clicked = DrawingsClickHandler
                    }
                }
            });

            sections.Add(new FormSection()
            {
                Children = new List<FormEntry>()
                {
                    new ButtonFormEntry()
                    {
                        Value = L.T("Clear offline content"),
                        TextColor = Color.Red,
                        Clicked = ClearOfflineDataClickHandler
                    }
                }
            });

            return sections;
        }

        private async void ClearOfflineDataClickHandler()
        {
            // The result is true only when the user taps Clear.
            var result = await DisplayAlert(L.T("Are you sure you want to clear all offline data?"), L.T("You can get it again by using the Prepare for offline button."), L.T("Clear"), L.T("Cancel"));
            if (result)
            {
                // A loading popup stays up while ClearCache runs on a background thread through
                // Task.Run. The flag is set and the popup is popped only after that work
                // completes.
                await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Clearing data...")));

                await Task.Run(() =>
                {
                    ViewModel.ClearCache();
                });

                HasClearedOfflineData = true;
                await Navigation.PopPopupAsyncFixed();
            }
        }

        protected override void AcceptHandler()
        {
            if (!ViewModel.DownloadEnabled)
            {
                return;
            }
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                DisplayAlert(L.T("No connection"), L.T("You cannot prepare for offline when you have no internet connection."), L.T("OK"));
                return;
            }

            // Any folder judged too large blocks the whole download. The message lists their names
            // joined by ", ", so folders named A and B show as "A, B".
            var fatTaskFolders = ViewModel.GetFatTaskFolders();

            if (fatTaskFolders.Any())
            {
                var msg = string.Format(L.T("offline_task_download_limit_message", "The following folders cannot be downloaded to offline because they contain too many tasks:\n{0}"), CalbedexUtil.Join(", ", fatTaskFolders.Select(x => x.Name)));

                DisplayAlert(L.T("Too many tasks"), msg, L.T("OK"));
            }
            else
            {
                var popupPage = new ActivityPopupPage(new OfflineDownloadViewModel());
                // The handler unsubscribes itself when the popup closes.
                popupPage.Closed += OfflineDownloadClosed;

                Navigation.PushPopupAsyncFixed(popupPage);
            }
        }

        private void OfflineDownloadClosed(object sender, ActivityPopupViewModelBase.ClosedEvent args)
        {
            (sender as ActivityPopupPage).Closed -= OfflineDownloadClosed;

            // Every close pops all popups; only a Cancel close also pops the current modal page.
            Navigation.PopAllPopupAsyncFixed();

            if (args == ActivityPopupViewModelBase.ClosedEvent.Cancel)
            {
                Navigation.PopModalAsyncFixed();
            }
        }


        void DrawingsClickHandler()
        {
            // Passes a new list copied from the view model's buildings, or null if there are none.
            // The view model is only changed when Page_BuildingsSelected assigns the result.
            var resultPage = new OfflineDrawingsPage(ViewModel.Buildings?.ToList(), ViewModel.Offline3D);
            resultPage.BuildingsSelected += Page_BuildingsSelected;
            Navigation.PushAsyncFixed(resultPage);
        }

        void Page_BuildingsSelected(object sender, DrawingResult result)
        {
            (sender as OfflineDrawingsPage).BuildingsSelected -= Page_BuildingsSelected;

            ViewModel.Offline3D = result.Offline3D;
            // Stores a fresh copy of the returned list; a null list stays null.
            ViewModel.Buildings = result.Buildings?.ToList();
        }

        void TasksClickHandler()
        {
            var resultPage = new OfflineTasksPage(ViewModel.TaskFolders?.ToList());
            resultPage.TasksSelected += Page_TasksSelected;
            Navigation.PushAsyncFixed(resultPage);
        }

        void Page_TasksSelected(object sender, List<APP_TaskFolder> list)
        {
            (sender as OfflineTasksPage).TasksSelected -= Page_TasksSelected;

            // A null list is stored as null; OfflineTasksPage sends null when its view model's
            // IncludeAll is set.
            ViewModel.TaskFolders = list != null ? list.ToList() : null;
        }

        void ChecklistsClickHandler()
        {
            var resultPage = new OfflineChecklistsPage(ViewModel.ChecklistFolders?.ToList());
            resultPage.ChecklistsSelected += Page_ChecklistsSelected;
            Navigation.PushAsyncFixed(resultPage);
        }

        void Page_ChecklistsSelected(object sender, OfflineChecklistResult result)
        {
            (sender as OfflineChecklistsPage).ChecklistsSelected -= Page_ChecklistsSelected;

            // ChecklistFolders becomes null if either the result or its Checklists is null.
            ViewModel.ChecklistFolders = result?.Checklists?.ToList();
        }
    }
}
