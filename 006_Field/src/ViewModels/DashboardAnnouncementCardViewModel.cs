/*
 * Drives the dashboard card for project announcements, shown as "messages" on sold-unit projects.
 * It takes its data from a per-project card cache and maps each announcement to an item with a
 * relative age and a title, plus a badge count.
 */
using Field.Caching;
using System;
using System.Linq;
using Common.Caching;
using Common.Controls;
using Common.ViewModels;
using Field.Service;
using Common.Utilities;

namespace Field.ViewModels
{
  public class DashboardAnnouncementCardViewModel : DashboardCardViewModel<DashboardAnnouncementItem>
  {
    private DashboardAnnouncementCardCache Cache => (DashboardAnnouncementCardCache)base.Cache;

    /// <summary>
    /// Visible only when the current project has announcements and IsFieldPunchlist is explicitly
    /// false; with no current project the card is hidden.
    /// </summary>
    public override bool ShowCard => (CurrentProject?.HasAnnouncements ?? false) && CurrentProject?.IsFieldPunchlist == false;

    public override DateTime? LastUpdated => Cache.LastUpdated;

    protected override string NoItemsText => CurrentProject?.IsSoldUnitProject ?? false ? L.T("No messages") : L.T("No announcements");

    public string Title { get; private set; }

    public DashboardAnnouncementCardViewModel() : base()
    {
      SetCache(ProjectCache.Instance.GetDashboardAnnouncementCardCache(ProjectID));
      Title = (CurrentProject?.IsSoldUnitProject ?? false) ? L.T("Messages") : L.T("Announcements");
    }

    protected override void UpdateItems()
    {
      // When the cache has no card data, Items becomes null and the badge drops to 0. Creation
      // dates are converted to local time before the relative difference is formatted.
      Items = Cache.CardData?.Announcements.Select(anno => new DashboardAnnouncementItem
      {
        AnnouncementID = anno.ID,
        Detail = DateUtilities.FormatDateDifference(anno.CreatedDate.ToLocalTime()),
        Title = anno.Title,
      });
      BadgeValue = Cache.CardData?.BadgeCount ?? 0;
    }
  }
}
