/*
 * Dashboard row model that adds an announcement ID to the shared item fields.
 */
using Common.ViewModels;

namespace Field.ViewModels
{
    public class DashboardAnnouncementItem : DashboardItem
    {
        public int AnnouncementID { get; set; }
    }
}
