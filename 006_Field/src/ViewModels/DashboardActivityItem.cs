/*
 * Row model for the activities card, carrying the activity ID and an optional roadblock icon.
 */
using Common.ViewModels;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class DashboardActivityItem : DashboardItem
    {
        public int ActivityID { get; set; }
        public Image RoadblockImage { get; set; }
    }
}
