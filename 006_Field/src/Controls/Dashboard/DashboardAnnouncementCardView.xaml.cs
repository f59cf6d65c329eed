/*
 * Shows a dashboard card built on a DashboardAnnouncementCardViewModel and turns taps into
 * navigation. Tapping an entry opens that announcement's details in a popup. Tapping the header
 * pushes the full announcements page onto the card's navigation stack.
 */
using System;
using Common.Controls;
using Common.Controls.Dashboard;
using Common.Extensions;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Field.ViewModels;
using Field.Views;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;

namespace Field.Controls.Dashboard
{
    /// <summary>
    /// Card View displayed on the Dashboard that shows a list of announcements
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardAnnouncementCardView : DashboardCardView
    {
        public DashboardAnnouncementCardView() : base(new DashboardAnnouncementCardViewModel())
        {
            InitializeComponent();
        }

        void DashboardEntryView_OnDashboardAnnouncementEntryTapped(object sender, DashboardItem e)
        {            
            // Only announcement items open details; any other item is ignored. Details open
            // through PushPopupAsync as an overlay, not as a pushed page.
            if (e is DashboardAnnouncementItem dashboardAnnouncementItem)                
                Navigation.PushPopupAsync(new AnnouncementDetailsPage(dashboardAnnouncementItem.AnnouncementID));
        }
        
        /// <summary>
        /// This opens a normal page, unlike the popup an entry tap opens.
        /// </summary>
        void CardViewAnnouncements_OnHeaderClicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsyncFixed(new AnnouncementsPage());
        }
    }
}
