/*
 * Shows task folders as a table of navigable entries with counts, plus a drafts entry, a
 * saved-filters entry and a toolbar button for starting a new registration. The constructor
 * subscribes to configuration and view model events, asks the view model for a first update, then
 * builds the toolbar and the folder list. Item changes are queued onto the main thread and routed
 * through SetupFolders. Under a lock, SetupFolders either refreshes existing entries in place or
 * rebuilds the table when the set of folder names differs. FolderToFormEntry maps each folder name
 * and two fixed keys to its entry, and both paths rely on it.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Controls.Form;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;

namespace Field.Views
{
    internal class TaskFoldersPage  : TablePage
    {
        /// <summary>
        /// Fixed keys for the drafts and saved-filters entries in FolderToFormEntry; FoldersChanged
        /// subtracts two from the map's count to account for them.
        /// </summary>
        private const string DraftEntryString = "DraftEntry";
        private const string CustomFiltersEntryString = "CustomFiltersEntry";

        TaskFoldersViewModel ViewModel;

        /// <summary>
        /// Filled only by SetupListItems; UpdateListItems and FoldersChanged only read it.
        /// </summary>
        readonly Dictionary<string, NavigateFormEntry> FolderToFormEntry = new Dictionary<string, NavigateFormEntry>();
        bool listCreated = false;
        readonly object listLock = new object();
        /// <summary>
        /// The constructor already calls Update(true), so this flag makes the first OnAppearing
        /// skip a second update.
        /// </summary>
        bool justCreated = true;

        public TaskFoldersPage()
        {
            ViewModel = new TaskFoldersViewModel();
            BindingContext = ViewModel;

            PageStatusIndicator.ButtonVisible = true;

            ProjectCache.Instance.TaskConfiguration.StatusChanged += TaskConfiguration_StatusChanged;
            ViewModel.FooterChanged += ViewModel_FooterChanged;
            ViewModel.ItemsChanged += ViewModel_ItemsChanged;
            ViewModel.Update(true);
            EnablePullToRefresh = true;
            TopStatusBarEnabled = true;

            SetupToolbarItems();
            SetupFolders();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!justCreated)
            {
                ViewModel?.Update();
            }
            justCreated = false;
            // Runs on every appearance, including the first, regardless of justCreated.
            ViewModel?.UpdateDraftNumber();
        }

        void TaskConfiguration_StatusChanged(object sender, bool e)
        {
            // BeginInvokeOnMainThread queues the rebuild so toolbar items are changed on the main
            // thread.
            Device.BeginInvokeOnMainThread(SetupToolbarItems);
        }

        void ViewModel_ItemsChanged(object sender, System.EventArgs e)
        {
            // Queued rather than run directly, so several quick item changes each reach
            // SetupFolders in turn under its lock.
            Device.BeginInvokeOnMainThread(SetupFolders);
        }

        protected override void DisposePage()
        {
            // ProjectCache.Instance outlives the page, so its handler must be removed to stop it
            // holding this page.
            ProjectCache.Instance.TaskConfiguration.StatusChanged -= TaskConfiguration_StatusChanged;
            ViewModel.FooterChanged -= ViewModel_FooterChanged;
            ViewModel.ItemsChanged -= ViewModel_ItemsChanged;

            base.DisposePage();
        }

        private async void ShowComposePage()
        {
            Analytics.TrackEvent("Registration", "New", "TaskFoldersPage");

            var newRegistrationPage = await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task, null);
            // A null page means nothing is shown. Otherwise the callback lets a sent registration
            // lead to a drawing page.
            if (newRegistrationPage != null)
            {
                ((IComposePage)newRegistrationPage).RegistrationSentCallback = (result) => GoToDrawingAfterRegistration(result);
                Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(newRegistrationPage));
            }
        }
        
        /// <summary>
        /// The drawing page is pushed onto this page's navigation stack, not inside the modal
        /// registration page.
        /// </summary>
        void GoToDrawingAfterRegistration(RegistrationSentResult result)
        {
            var drawingPage = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);
            if (drawingPage != null)
            {
                Navigation.PushAsyncFixed(drawingPage);
            }
        }
        /// <summary>
        /// Returns null because SetupListItems builds the sections itself and assigns Table.Items
        /// directly.
        /// </summary>
        protected override List<FormSection> GetListItems()
        {
            return null;
        }

        private void SetupFolders()
        {
            lock (listLock)
            {
                // setting up the list will take longer than the call occurs, which means new calls will come in before a list exists.
                // Therefore we use a lock to protent simuntaneous updates and creates of the list
                if (listCreated && !FoldersChanged)
                {
                    // Same folder names as the current entries: only values and visibility change,
                    // and the existing table is kept.
                    UpdateListItems();
                }
                else
                {
                    // First build or a changed folder set: all entries are recreated and
                    // Table.Items is replaced.
                    SetupListItems();
                }
            }
        }

        void UpdateListItems()
        {
            var folderItems = ViewModel.GetFolderItems();
            foreach (var folder in folderItems)
            {
                NavigateFormEntry entry;
                if (FolderToFormEntry.TryGetValue(folder.Name, out entry))
                {
                    entry.Value = folder.Value;
                    // A folder is shown only when it holds items or is the All folder. A null
                    // TaskFolder gives null > 0, which is false, so such a folder is hidden unless
                    // it is All.
                    entry.Visible = folder.TaskFolder?.Count > 0 || folder.TaskFolderType == APP_TaskFolderTypeEnum.All;
                }
            }

            NavigateFormEntry draftEntry;
            if (FolderToFormEntry.TryGetValue(DraftEntryString, out draftEntry))
            {
                draftEntry.Value = ViewModel.DraftNumber;
                draftEntry.Visible = ViewModel.ShowDrafts;
            }

            NavigateFormEntry customFiltersEntry;
            if (FolderToFormEntry.TryGetValue(CustomFiltersEntryString, out customFiltersEntry))
            {
                customFiltersEntry.Visible = ViewModel.ShowCustomFilters;
            }
        }

        void SetupListItems()
        {
            // Cleared first so the map holds only the new table's entries. With no folders it
            // stays empty, Table.Items is left unchanged, and listCreated is not set.
            FolderToFormEntry.Clear();

            var folderItems = ViewModel.GetFolderItems();
            if (folderItems == null || !folderItems.Any())
            {
                return;
            }

            List<FormSection> sections = new List<FormSection>();
            FormSection section = new FormSection();

            foreach (FolderItem item in folderItems)
            {
                var entry = new NavigateFormEntry(item.Name, item.Value)
                {
                    Visible = (item.TaskFolder?.Count > 0 || item.TaskFolderType == APP_TaskFolderTypeEnum.All),
                    Image = item.TaskFolderType.FolderToImage(),
                    ImageTintColor = item.TaskFolderType.IconColor(),
                    Clicked = () =>
                    {
                        if (item.TaskFolder != null)
                        {
                            Navigation.PushAsyncFixed(new TaskListPage(item.TaskFolder));
                        }
                    }
                };
                
                // Only the first item with a given name is shown and mapped. Each item sharing
                // that name is reported, e.g. two "Open" items with values 3 and 5 give "Name:
                // Open - Value: 3  |  Name: Open - Value: 5".
                if (!FolderToFormEntry.ContainsKey(item.Name))
                {
                    section.Children.Add(entry);
                    FolderToFormEntry.Add(item.Name, entry);
                }
                else
                {
                    var duplicates = folderItems.Where(i => i.Name == item.Name).Select(d => "Name: " + d.Name + " - Value: " + d.Value).ToList();
                    string msg = string.Join("  |  ", duplicates);
                    CrashReporting.ReportError("TaskFoldersPage.SetupListItems - Duplicates: " + msg);
                }
            }

            // Always true here, since an empty list returned earlier.
            if (folderItems.Any())
            {
                sections.Add(section);

                var draftEntry = new NavigateFormEntry(L.T("Drafts"), ViewModel.DraftNumber)
                {
                    Visible = ViewModel.ShowDrafts,
                    Image = "TaskDrafts.png",
                    Clicked = () => Navigation.PushAsyncFixed(new DraftsPage())
                };
                
                var customFiltersEntry = new NavigateFormEntry(L.T("Saved filters"), null)
                {
                    Visible = ViewModel.ShowCustomFilters,
                    Image = "TaskCustomFilters.png",
                    Clicked = () => Navigation.PushAsyncFixed(new CustomTaskFiltersPage())
                };
                
                // Drafts get their own second section, while the saved-filters entry is appended
                // to the end of the folder section.
                var section2 = new FormSection { Children = new List<FormEntry> { draftEntry }};

                FolderToFormEntry.Add(DraftEntryString, draftEntry);
                FolderToFormEntry.Add(CustomFiltersEntryString, customFiltersEntry);
                sections.Add(section2);
                section.Children.Add(customFiltersEntry);
            }

            Table.Items = sections;
            listCreated = true;
        }

        public bool FoldersChanged
        {
            get
            {
                var folderItems = ViewModel.GetFolderItems().ToList();
                // Two entries are the drafts and saved-filters keys. With 5 folders the map has 7
                // entries and 5 are expected. A renamed folder keeps the count equal but fails
                // ContainsKey, so this still reports a change.
                var numberOfExpected = FolderToFormEntry.Count - 2;

                return folderItems.Count != numberOfExpected || folderItems.Any(x => !FolderToFormEntry.ContainsKey(x.Name));
            }
        }

        private void SetupToolbarItems()
        {
            // The button is offered when the current project allows tasks or sold unit issues;
            // otherwise SetToolbarItems is not called.
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateTasks == true ||
                UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateSoldUnitIssues == true)
            {
                ExtendedToolbarItem toolbarItem = new ExtendedToolbarItem
                {
                    Text = Common.Utilities.L.T("New registration"),
                    Order = ToolbarItemOrder.Primary,
                    Priority = 2,
                    Command = new ClickCommand(ShowComposePage),
                    IconImageSource = "Plus.png"
                };
                SetToolbarItems(toolbarItem);
            }
        }

        void ViewModel_FooterChanged(object sender, string e)
        {
            // The view model supplies the footer text, and it is passed straight to the table
            // footer.
            TableFooterText = e;
        }

        /// <summary>
        /// Adds the current project's name and ID to the base description.
        /// </summary>
        public override string ToString() =>
            string.Format(
                "{0} ProjectName={1} ProjectID={2}",
                base.ToString(),
                UserCache.Instance.ProjectItemCache.CurrentProject?.Name,
                ProjectCache.Instance.ProjectID);
    }
}
