/*
 * Lists active announcements from the web service, sorted descending, with pull-to-refresh and a
 * refresh button. Items created after the previous open time are marked unread. Their IDs stay
 * unread across refreshes of this page instance until the user opens them. Each successful load
 * saves the current time as the new open time and raises AnnouncementsLoaded. Tapping an item
 * marks it read and opens a details popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Models.InputFields;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Service;
using WS = Field.Services.WS;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Field.Views
{
    public class AnnouncementsPage : SelectItemPage
    {
        public Action AnnouncementsLoaded { get; set; }

        /// <summary>
        /// The cut-off for unread marking, taken from the stored open time before a load overwrites
        /// it.
        /// </summary>
        private DateTime CurrentSessionOpenTime;
        /// <summary>
        /// IDs shown as unread during this page's lifetime, kept so a refresh that moves the
        /// cut-off forward does not mark them read.
        /// </summary>
        private HashSet<int> CurrentSessionUnreadIds;

        public AnnouncementsPage() : base("")
        {
            var viewModel = new SelectItemViewModel()
            {
                IsPullToRefreshEnabled = true,
                PullToRefreshCommand = new Command(ExecutePullToRefresh),
                RefreshCommand = new Command(() => LoadRemoteData()),
                PageTitle = UserData.SoldUnitID > 0 ? L.T("Messages") : L.T("Announcements"),
                ShowRefreshButton = true
            };

            ViewModel = viewModel;

            Common.Extensions.PageExtensions.SetViewModel(this, ViewModel);

            ViewModel.SetOrderBy(SortType.Descending);

            // Must be read before LoadRemoteData, which replaces the stored time with the current
            // time.
            CurrentSessionOpenTime = AnnouncementUtilities.LastTimeAnnouncementPageOpen;
            CurrentSessionUnreadIds = new HashSet<int>();

            LoadRemoteData(true);
        }

        protected override void OnItemSelected(ListItem selectedItem)
        {
            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.Data is APP_Announcement ano)
            {
                AnnouncementUtilities.MarkAsRead(selectedItem);
                // Removing the ID keeps the item read when a later refresh rebuilds the list.
                CurrentSessionUnreadIds.Remove(ano.ID);

                var page = new AnnouncementDetailsPage(ano);
                page.Popped += AnnouncementDetailsPage_OnClosed;
                Navigation.PushPopupAsync(page);
            }
        }

        private void AnnouncementDetailsPage_OnClosed(object sender, EventArgs e)
        {
            (sender as AnnouncementDetailsPage).Popped -= AnnouncementDetailsPage_OnClosed;

            // Always unselect item if success or not
            SelectedItem = null;
        }

        /// <summary>
        /// When offline, it returns at once with an error status and does not touch the stored open
        /// time. Pull-to-refresh passes false because it shows its own indicator.
        /// </summary>
        private async Task LoadRemoteData(bool showLoading = true)
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ShowErrorStatus(L.T("No internet connection"));
                return;
            }

            if (showLoading)
            {
                UpdateStatus(true);
            }

            try
            {
                // Select is deferred, so ToListItem runs when SetCollectionFromList enumerates it,
                // after the open time below is saved; unread marking uses CurrentSessionOpenTime,
                // so the new value does not affect it.
                var announcements = (await WS.Field.GetActiveAnnouncementsAsync()).Value.Select(ToListItem);

                // Saved only after a successful fetch, so a failed load leaves the next cut-off
                // unchanged.
                AnnouncementUtilities.LastTimeAnnouncementPageOpen = DateTime.Now;
                AnnouncementsLoaded?.Invoke();

                ViewModel.SetCollectionFromList(announcements);

                if (ViewModel.GetItemCount() == 0)
                {
                    ShowErrorStatus(L.T("No announcements"));
                    return;
                }
                else
                {
                    UpdateStatus(false);
                }
            }
            catch (Exception)
            {
                ShowErrorStatus(null);
            }
        }

        private async void ExecutePullToRefresh()
        {
            ViewModel.IsPullingToRefresh = true;

            // Moves the cut-off to the last successful load; older items are no longer new unless
            // their IDs are still in CurrentSessionUnreadIds.
            CurrentSessionOpenTime = AnnouncementUtilities.LastTimeAnnouncementPageOpen;

            await LoadRemoteData(false);

            ViewModel.IsPullingToRefresh = false;
        }

        public ListItem ToListItem(APP_Announcement ano)
        {
            var item = new ListItem
            {
                ID = ano.ID,
                Name = ano.Title,
                VerticalDetail = ano.CreatedString,
                Data = ano,
                SearchString = ano.Description
            };

            // Example: with the cut-off at 09:00, an item created at 09:30 is unread and its ID is
            // recorded. After a refresh moves the cut-off to 10:00, the item stays unread through
            // the ID set.
            if (CurrentSessionUnreadIds.Contains(ano.ID) || ano.CreatedDate > CurrentSessionOpenTime)
            {
                AnnouncementUtilities.MarkAsUnread(item);
                CurrentSessionUnreadIds.Add(ano.ID);
            }
            else
            {
                AnnouncementUtilities.MarkAsRead(item);
            }

            return item;
        }

    }
}
