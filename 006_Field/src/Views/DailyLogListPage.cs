/*
 * Lists daily logs and opens the compose page for a log, always modally and wrapped in an
 * ExtendedNavigationPage. There are three ways in: tapping an existing log edits it, the "New
 * registration" toolbar item starts a new one, and the view model's DuplicateDailyLog callback
 * copies an existing log. All three go through DailyLogUtilities.GetDailyLogComposePage, which may
 * return null; when it does, nothing is pushed.
 */
using Common.Controls.Cells;
using Common.Utilities;
using Common.ViewModels;
using Common.Controls;
using Common.Extensions;
using Common.Views;
using Field.Controls.Cells;
using Field.ViewModels;
using Xamarin.Forms;
using Field.Caching;
using Field.Utilities;

namespace Field.Views
{
    public class DailyLogListPage : SelectItemPage
    {
        DailyLogListViewModel ViewModel => base.ViewModel as DailyLogListViewModel;

        public DailyLogListPage() : base(new DailyLogListViewModel(), new DataTemplate(() =>
        {
            return new DailyLogListItemCell();
        }))
        {
            TopStatusBarEnabled = true;
            // Hands the view model a callback that it can invoke with a log ID to open that log's
            // compose page in duplicate mode.
            ViewModel.DuplicateDailyLog = DuplicateDailyLog;

            // When there is no current project the result is false, so the create toolbar item is
            // not added.
            bool userCanCreateDailyLogs =
                UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateDailyLogs ??
                false;
            if (userCanCreateDailyLogs)
            {
                SetToolbarItems();
            }
        }

        private void SetToolbarItems()
        {
            var newDailyLogToolbarItem = new ExtendedToolbarItem
            {
                Text = L.T("New registration"),
                Order = ToolbarItemOrder.Secondary,
                Priority = 2,
                Command = new ClickCommand(() => ShowComposePage()),
                IconImageSource = "Plus.png"
            };

            SetToolbarItems(
                newDailyLogToolbarItem
            );
        }

        private void DuplicateDailyLog(int dailyLogID)
        {
            ShowComposePage(dailyLogID, true);
        }

        private void ShowComposePage(int? dailyLogID = null, 
            bool isDuplicateDailyLog = false)
        {
            // A null ID becomes 0. For example, the toolbar calls ShowComposePage() with no
            // arguments, which sends ID 0 with duplicate off, the case used for a new log.
            var composePage = DailyLogUtilities.GetDailyLogComposePage(dailyLogID ?? 0, isDuplicateDailyLog);
            if (composePage != null)
            {
                Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composePage));
            }
        }

        protected override void OnItemSelected(ListItem selectedItem)
        {
            // Items whose data is not daily-log auxiliary data are ignored. A matching tap opens
            // that log's compose page with duplicate mode off.
            if (selectedItem?.Data is DailyLogListItemAuxiliaryData dailyLogAuxiliaryData)
            {
                var composePage = DailyLogUtilities.GetDailyLogComposePage(dailyLogAuxiliaryData.DailyLogID,
                    isDuplicateDailyLog: false);
                if (composePage != null)
                {
                    Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(composePage));
                }
            }
        }
    }
}
