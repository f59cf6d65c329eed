/*
 * Dashboard card that lists the current project's activities, shown only when planning is enabled.
 * It reads them from a per-project activities cache, which the constructor registers through
 * SetCache. UpdateItems maps each cached activity to a DashboardActivityItem, adds a red-tinted
 * warning icon when the activity has a roadblock, and copies the cache's badge count.
 */
using System.Linq;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class DashboardActivitiesCardViewModel : DashboardCardViewModel<DashboardActivityItem>
    {
        /// <summary>
        /// Casts the base cache to the activities cache type that the constructor registers.
        /// </summary>
        DashboardActivitiesCardCache Cache => (DashboardActivitiesCardCache)base.Cache;

        public override bool ShowCard => CurrentProject?.PlanningEnabled ?? false;
        public override System.DateTime? LastUpdated => Cache.LastUpdated;
        protected override string NoItemsText => "No current activities".T();

        public DashboardActivitiesCardViewModel() : base()
        {
            SetCache(ProjectCache.Instance.GetDashboardActivitiesCardCache(ProjectID));
        }
        
        protected override void UpdateItems()
        {
            // When CardData is null, Items becomes null rather than empty. Select is deferred, so
            // each enumeration of Items builds new items and new Image instances.
            Items = Cache.CardData?.Activities.Select(ac => new DashboardActivityItem
            {
                ActivityID = ac.ID,
                Detail = ActivityUtilities.GetDetailForActivityListItem(ac),
                Title = ac.Title,
                RoadblockImage = ac.HasRoadblock ? GetRoadblockImage() : null
            });

            // The badge falls back to 0 when nothing is cached yet.
            BadgeValue = Cache.CardData?.BadgeCount ?? 0;
        }

        /// <summary>
        /// Builds a new tinted 25-unit warning image for each item instead of sharing one.
        /// </summary>
        Image GetRoadblockImage()
        {
            var image = new Image { Source = "WarningSmall.png", WidthRequest = 25d };
            image.SetTintColor(Color.Red);
            return image;
        }
    }
}
