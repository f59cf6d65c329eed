/*
 * Fetches the daily log dashboard card from the field service for the shared card cache base, with
 * DailyLogEntry as the typed cache row that stores that card.
 */
using System;
using System.Threading.Tasks;
using Common.Caching;
using Field.Controllers;
using Field.Service;

namespace Field.Caching
{
    internal class DailyLogEntry : CacheEntry<APP_DashboardDailyLogCard> { }
    internal class DashboardDailyLogCardCache : DashboardCardCache<APP_DashboardDailyLogCard, DailyLogEntry>
    {
        public DashboardDailyLogCardCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database) { }
        protected override async Task LoadRemoteData()
        {
            var result = await GetFieldService().GetDashboardDailyLogCardAsync();
            // Only the response's Value is kept; the rest of the response is dropped.
            CardData = result.Value;
        }
    }
}
