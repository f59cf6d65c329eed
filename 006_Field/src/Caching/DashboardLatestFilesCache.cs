/*
 * Caches the latest-files dashboard card: the constructor records whether the project is box-only,
 * and LoadRemoteData passes that flag to the field service when fetching the card.
 */
using System;
using System.Threading.Tasks;
using Common.Caching;
using Field.Controllers;
using Field.Service;

namespace Field.Caching
{
    internal class FileStoreEntry : CacheEntry<APP_DashboardLatestFilesCard> { }

    internal class DashboardLatestFilesCache : DashboardCardCache<APP_DashboardLatestFilesCard, FileStoreEntry>
    {
        /// <summary>
        /// Fixed at construction, so a project whose box-only status changes needs a new cache
        /// instance to fetch the other variant.
        /// </summary>
        private readonly bool IsBoxOnlyProject;

        public DashboardLatestFilesCache(int projectID, bool isBoxOnlyProject, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            IsBoxOnlyProject = isBoxOnlyProject;
        }

        protected override async Task LoadRemoteData()
        {
            var result = await GetFieldService().GetDashboardLatestFilesCardAsync(IsBoxOnlyProject);
            CardData = result.Value;
        }
    }
}
