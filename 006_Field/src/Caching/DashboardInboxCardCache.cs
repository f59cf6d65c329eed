/*
 * Plugs the inbox dashboard card into the generic card cache, filling CardData from the field
 * service's inbox card call.
 */
using System;
using System.Threading.Tasks;
using Common.Caching;
using Field.Controllers;
using Field.Service;

namespace Field.Caching
{
    internal class DashboardInboxCardCache : DashboardCardCache<APP_DashboardInboxCard, InboxEntry>
    {
        public DashboardInboxCardCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database) { }
        protected override async Task LoadRemoteData()
        {
            var result = await GetFieldService().GetDashboardInboxCardAsync();
            CardData = result.Value;
        }
    }
}
