/*
 * Lists the project's distribution lists as folder items. The shared DistributionListCache is read
 * from ProjectCache on every access. The constructor subscribes to its CacheChanged and Failed
 * events, starts a background refresh and fills the list if data is already loaded. A cache change
 * rebuilds the items and the footer, while a failure only recomputes the empty state and footer.
 * DisposeViewModel detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.ViewModels;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.Service;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
    public class DistributionListsFolderViewModel : FolderViewModelBase
    {
        /// <summary>
        /// Count of items built by the last SetListData; drives the footer text.
        /// </summary>
        private int distributionListCount;

        public override APP_FileStoreFolderTypeEnum FolderType => APP_FileStoreFolderTypeEnum.DistributionList;

        public override string Description => "DistributionList";

        /// <summary>
        /// Not stored, so subscribing and unsubscribing each use whatever instance ProjectCache
        /// returns at that moment.
        /// </summary>
        private DistributionListCache Cache => ProjectCache.Instance.FileStoreDistributionLists;

        public DistributionListsFolderViewModel()
        {
            // Handlers are attached before Update starts the background refresh, so events raised
            // by that refresh reach this instance.
            Cache.CacheChanged += Cache_CacheChanged;
            Cache.Failed += Cache_Failed;

            PageTitle = L.T("Distribution lists");
            UseLocalSearch = true;

            Update(true);

            if (Cache.DataLoaded)
            {
                SetListData();
            }

            UpdateBusy();
        }

        private void SetListData()
        {
            // A null DistributionsLists yields null items and a count of zero.
            List<FileStoreListItem> baseItems = Cache.DistributionsLists?.Select(ToListItem).ToList();

            distributionListCount = baseItems?.Count ?? 0;

            SetCollectionFromList(baseItems);

            UpdateBusy();
        }

        private void UpdateBusy()
        {
            NoData = !(Cache?.DistributionsLists?.Any() == true);
            UpdateNoData(Cache, true, L.T("No distribution lists"), null, true);

            FooterDetailText = null;
            FooterText = null;

            if (Cache?.Updating ?? false)
            {
                FooterText = L.T("Updating") + "...";
            }
            else
            {
                // A zero count leaves the footer empty instead of showing "0 distribution lists";
                // a count of 4 gives "4 distribution lists".
                FooterText = distributionListCount > 0 ? Language.TranslateNumber(distributionListCount, "1 distribution list", "{0} distribution lists") : null;
            }
        }

        public override void Update(bool loadFromCache, bool resetOffline = false)
        {
            if (IsBusy)
            {
                return;
            }

            // The cache refresh runs off the main thread, and UpdateBusy is posted back to the
            // main thread afterwards.
            Task.Run(() =>
            {
                Cache.Update(loadFromCache, true);

                Device.BeginInvokeOnMainThread(UpdateBusy);
            });
        }

        private void Cache_CacheChanged(object sender, EventArgs eventArgs)
        {
            SetListData();
        }

        /// <summary>
        /// On failure the existing items stay, and only the empty state and footer are recomputed
        /// from the cache's current state.
        /// </summary>
        private void Cache_Failed(object sender, EventArgs eventArgs)
        {
            UpdateBusy();
        }

        /// <summary>
        /// Builds a folder-style item whose Data holds the source list object, so a selection
        /// handler can reach the list.
        /// </summary>
        private FileStoreListItem ToListItem(APP_DistributionList list)
        {
            FileStoreListItem item = new FileStoreListItem
            {
                Text = list.Name,
                Description = list.Description,
                Icon = "FileStoreDistributionList.png",
                Data = list,
                FolderType = APP_FileStoreFolderTypeEnum.DistributionList,
                IconTintColor = CalbedexColors.Gray
            };
            return item;
        }

        protected override void DisposeViewModel()
        {
            Cache.CacheChanged -= Cache_CacheChanged;
            Cache.Failed -= Cache_Failed;
        }
    }
}
