/*
 * Dashboard card listing inbox tasks, backed by a view model created in the constructor and handed
 * to the base card. Tapping a task entry opens it, its more button offers task actions for the
 * view model's project, the header opens the inbox folder's task list found in the cached project
 * folders, and the footer opens the folder list.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.DependencyServices;
using Common.Utilities;
using Common.Controls;
using Common.ViewModels;
using Field.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.Views;


namespace Field.Controls.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardInboxCardView : Common.Controls.Dashboard.DashboardCardView
    {
        public DashboardInboxCardView()
            : base(new DashboardInboxCardViewModel())
        {
            InitializeComponent();
        }

        void DashboardEntryView_OnDashboardTaskEntryTapped(object sender, DashboardItem entry)
        {
            var item = entry as DashboardTaskItem;
            if (item == null)
                return;

            TaskUtilities.ShowTask(CalbedexUtil.GetCurrentPage(), item.Task);
        }     

        void CardViewInbox_OnHeaderClicked(object sender, EventArgs e)
        {
            var folder = ProjectCache.Instance.TaskFolder.Folders?.FirstOrDefault(x => x.FolderType == APP_TaskFolderTypeEnum.Inbox);
            // With no inbox folder cached, an online device is told to try again later, since the
            // folders may still be loading; offline, only a no-connection alert appears.
            if (folder == null)
            {
                if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    AppUtils.DisplayAlert(L.T("Loading..."), L.T("Please try again later."));
                    return;
                }

                AppUtils.DisplayAlert(L.T("No connection"));
                return;
            }

            Navigation.PushAsyncFixed(new TaskListPage(folder), true);
        }

        void CardViewInbox_OnFooterButtonClicked(object sender, EventArgs e)
        {
            Navigation.PushAsyncFixed(new TaskFoldersPage(), true);
        }

        private void DashboardTaskEntryView_OnMoreButtonTapped(object sender, DashboardItem entry)
        {
            var item = entry as DashboardTaskItem;
            // Entries that are not task items are ignored, as on tap.
            if (item == null)
                return;

            TaskUtilities.PerformTaskAction(ViewModel.ProjectID, CalbedexUtil.GetCurrentPage(), item.Task);
        }
    }
}
