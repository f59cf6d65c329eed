/*
 * Dashboard card that turns its header, footer and entry events into navigation. The header pushes
 * the daily log list, the footer opens a new compose page modally, and an entry tap opens that
 * log's compose page. The more button first shows an action sheet, and only continues to the
 * compose page if it returns true.
 */
using System;
using Common.Controls;
using Common.Controls.Dashboard;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardDailyLogCardView : DashboardCardView
    {
        /// <summary>
        /// The card's view model is built here and handed to the base class before the XAML is
        /// loaded.
        /// </summary>
        public DashboardDailyLogCardView() : base(new DashboardDailyLogCardViewModel())

        {
            InitializeComponent();
        }
        
        void CardViewDailyLog_OnFooterButtonClicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(new ComposeDailyLogPage()), true);
        }

        void CardViewDailyLog_OnHeaderClicked(object sender, EventArgs e)
        {
            Navigation.PushAsyncFixed(new DailyLogListPage());
        }

        void DashboardEntryView_OnDashboardEntryTapped(object sender, DashboardItem e)
        {
            // Entries that are not daily log items are ignored.
            if (e is DashboardDailyLogItem item)
            {
                var page = DailyLogUtilities.GetDailyLogComposePage(item.DailyLogID);
                // A null page means nothing is pushed.
                if (page != null)
                    Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true);
            }
        }

        private async void DashboardEntryView_OnMoreButtonTapped(object sender, DashboardItem e)
        {
            if (e is DashboardDailyLogItem item)
            {
                // A missing creator role passes 0. A false result stops here without navigating.
                if (!await DailyLogUtilities.ShowDailyLogDuplicateActionSheet(item.CreatorRoleID.GetValueOrDefault()))
                    return;
                
                var page = DailyLogUtilities.GetDailyLogComposePage(item.DailyLogID, true);
                if (page != null)
                    Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page), true);
            }
        }
    }
}
