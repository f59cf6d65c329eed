/*
 * Shows a dashboard card built on a DashboardActivitiesCardViewModel and turns taps into
 * navigation. Tapping an entry opens that activity's page, and tapping the header opens the full
 * activity list.
 */
using Common.Controls.Dashboard;
using Common.Extensions;
using Common.ViewModels;
using Xamarin.Forms.Xaml;
using Field.ViewModels;
using Field.Views;
using Xamarin.Essentials;

namespace Field.Controls.Dashboard
{
    /// <summary>
    /// Card View displayed on the Dashboard that shows a list of activities
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardActivitiesCardView : DashboardCardView
    {
        /// <summary>
        /// The view model goes to the base constructor, so it is set up before InitializeComponent
        /// builds the markup.
        /// </summary>
        public DashboardActivitiesCardView() : base(new DashboardActivitiesCardViewModel())
        {
            InitializeComponent();
        }
        
        void DashboardEntryView_OnDashboardActivityEntryTapped(object sender, DashboardItem e)
        {
            // Tapped items that are not activity items are ignored, so nothing opens.
            if (e is DashboardActivityItem dashboardActivityItem)
                Navigation.PushAsyncFixed(new ActivityPage(dashboardActivityItem.ActivityID, dashboardActivityItem.Title, false));
        }

        void CardViewActivities_OnHeaderClicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsyncFixed(new ActivityListPage());
        }
    }
}
