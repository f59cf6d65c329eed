/*
 * Shows a searchable, grouped list of drafts built by merging the project's cached draft list with
 * pending outbox task actions. The constructor subscribes to cache changes, cache status changes
 * and outbox changes; the change handlers rebuild the list through SetList, and DisposeViewModel
 * unsubscribes and resets the cache. The refresh and pull-to-refresh commands both go through
 * Update, which asks the cache to refresh and then recomputes the no-data status. Deleting first
 * drops matching outbox actions, then removes an unsaved item locally or, when online, deletes it
 * on the server and in the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Common.ViewModels;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Xamarin.Forms;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Services;

namespace Field.ViewModels
{
    public class DraftsViewModel : ViewModelSearchable<DraftsViewModel.CompactItem>
    {
        /// <summary>
        /// Read from the project cache singleton on every access rather than held in a field.
        /// </summary>
        private DraftListCache Cache
        {
            get
            {
                return ProjectCache.Instance.DraftList;
            }
        }
        public DraftsViewModel()
        {
            PageTitle = L.T("Drafts");
            Cache.CacheChanged += CacheChanged;
            Cache.StatusChanged += CacheStatusChanged;
            Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.TaskAction>.Instance.Changed2 += Outbox_Changed;
            RefreshCommand = new ClickCommand(() => Update());
            PullToRefreshCommand = new Command(ExecutePullToRefresh);
            OrderBy = SortType.EditedDate;
            OrderDirection = SortDirection.Descending;

            // Builds the first list from whatever the cache and outbox already hold, before any
            // refresh has run.
            SetList();
            UpdateStatus();
        }
        void Outbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            SetList();
        }
        protected override void DisposeViewModel()
        {
            Cache.CacheChanged -= CacheChanged;
            Cache.StatusChanged -= CacheStatusChanged;
            Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.TaskAction>.Instance.Changed2 -= Outbox_Changed;
            //We need to reset the cache here, in order to only look for new drafts
            //when this ViewModel is being loaded, to speed up performance.
            Cache.Reset();
        }
        public void Update(bool loadFromCache = false)
        {
            // Skipped while busy, so repeated refresh commands don't start another cache update.
            if (IsBusy) { return; }
            Cache.Update(loadFromCache, true, true);
            UpdateStatus();
        }
        void ExecutePullToRefresh()
        {
            IsPullingToRefresh = true;
            Update();
        }
        void CacheChanged(object sender, object e)
        {
            SetList();
        }
        void CacheStatusChanged(object sender, bool failed)
        {
            UpdateStatus();
        }
        void UpdateStatus()
        {
            UpdateNoDataWithDefaultBehaviour(Cache, L.T("No drafts"), "", true);
        }
        internal async System.Threading.Tasks.Task DeleteItem(CompactItem item)
        {
            if (item == null) { return; }
            // Pending outbox actions with the same DraftGuid are removed before any other check,
            // on every path through this method.
            Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.TaskAction>.Instance.DeleteAction(x => x.DraftGuid == item.Draft.DraftGuid, true);

            //If we don't have a DraftID, it can't exist in database, and we can just remove it
            if (item.Draft.DraftID == 0)
            {
                RemoveItem(item);
                return;
            }

            // A stored draft without a GUID cannot be addressed on the server, so it stays in the
            // list.
            if (string.IsNullOrEmpty(item.Draft.DraftGuid)) { return; }
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                try
                {
                    await Services.WS.Field.DeleteDraftAsync(item.Draft.DraftGuid);
                    await Cache.DeleteDraft(item.Draft.DraftGuid);
                    RemoveItem(item);
                }
                catch
                {
                    await Navigation.DisplayAlert(
                        L.T("Error"),
                        L.T("Could not delete draft."),
                        L.T("OK"));
                }
                // Runs after both success and failure, so the list is reloaded from the cache
                // either way.
                Update();
            }
            else //No connection
            {
                await Navigation.DisplayAlert(
                    L.T("No connection"),
                    L.T("You must be online to delete drafts."),
                    L.T("OK"));
            }
        }
        /// <summary>
        /// Cached drafts that also have an outbox action are hidden, and only outbox actions
        /// flagged SaveAsDraft are added as new items. Example: cache holds A and B, and the outbox
        /// holds an action for B without SaveAsDraft and an action C with SaveAsDraft; the result
        /// is A plus C, and B disappears until its action leaves the outbox.
        /// </summary>
        public void SetList()
        {
            var outboxPostTasks = Common.Caching.Synchronization.Outbox<Field.Caching.Synchronization.TaskAction>.Instance.GetProjectActions<TaskAction>();

            var actionGuids = outboxPostTasks.Select(x => x.Data.DraftGuid);
            var newDrafts = outboxPostTasks.Where(x => x.Data.SaveAsDraft);
            var offlineDrafts = Cache.Drafts?.Select(d => new CompactItem(d))?.ToList() ?? new List<CompactItem>();
            var outboxDrafts = offlineDrafts?.Where(x => !actionGuids.Contains(x.Draft.DraftGuid)).ToList();
            outboxDrafts?.AddRange(newDrafts.Select(newDraft => new CompactItem(newDraft)));
            var myDrafts = outboxDrafts?.Where(d => d.Draft.IsPersonal);
            var myDraftsGroup = new ItemGroup(myDrafts)
            {
                Name = L.T("Personal drafts"),
            };
            var colleagueDrafts = outboxDrafts?.Where(d => !d.Draft.IsPersonal);
            var colleagueDraftsGroup = new ItemGroup(colleagueDrafts)
            {
                Name = L.T("Colleagues' drafts"),
            };
            var groups = new List<ItemGroup>()
            {
                myDraftsGroup,
                colleagueDraftsGroup,
            };
            // On Android, empty groups are kept; on other platforms they are removed so no empty
            // header is shown.
            if (Device.RuntimePlatform != "Android")
            {
                groups.RemoveAll(l => !l.Any());
            }
            SetCollectionFromList(groups);
            UpdateStatus();
        }
        public ActivityPopupViewModelBase GetOfflineDownloadViewModel()
        {
            // Flattens the groups in SearchedGroupedItems into one list of drafts for the download
            // popup.
            var drafts = SearchedGroupedItems?.SelectMany(group => group)?.Select(item => item.Draft)?.ToList();
            return new Field.ViewModels.Popups.DrawingOfflineDownloadViewModel() { Drafts = drafts};
        }

        protected override DateTime? GetOrderByDate(CompactItem item)
        {
            // For items built from an outbox action, this is the action's Created time.
            return item.Draft.Modified;
        }

        protected override bool IncludeItem(string searchString, CompactItem item)
        {
            // The title used here includes the "Untitled draft" placeholder, so a search for it
            // matches untitled drafts.
            return CalbedexUtil.ContainsWords(searchString, new string[] { item.Title, item.Detail });
        }

        public class CompactItem
        {
            public string Title {
                get
                {
                    // An empty or null title falls back to a localized placeholder rather than a
                    // blank row.
                    if(!string.IsNullOrEmpty(Draft.Title))
                    {
                        return Draft.Title;
                    }
                    else return L.T("Untitled draft");
                }
            }
            public string Detail {
                get { return Draft.Detail; }
            }
            public Service.APP_Draft Draft { get; set; }

            public CompactItem(Service.APP_Draft draft)
            {
                Draft = draft;
            }
            /// <summary>
            /// Wraps a pending outbox action as a draft. IsPersonal is true, so these items land in
            /// the personal group, and the detail reads "Not saved".
            /// </summary>
            public CompactItem(TaskAction action)
            {
                Draft = new Service.APP_Draft()
                {
                    Title = action.Title,
                    Detail = L.T("Not saved"),
                    DraftGuid = action.DraftGuid,
                    TaskID = action.Data.TaskID,
                    Location = action.Location,
                    IsPersonal = true,
                    Modified = action.Created,
                    TypeID = action.TypeID
                };
            }
            public Color StatusColor
            {
                get
                {
                    // A DraftID of 0 marks a draft that has no database record yet. Both colours
                    // come from localized strings whose "0x" prefix is rewritten to "#" for
                    // Color.FromHex.
                    if (Draft.DraftID == 0)
                    {
                        return Color.FromHex(L.T("#RegistrationUnsent").Replace("0x", "#"));
                    }
                    return Color.FromHex(L.T("#draft").Replace("0x", "#"));
                }
            }
            public Color NameColor
            {
                get
                {
                    // Drafts without their own title show their placeholder name in gray.
                    if (!string.IsNullOrEmpty(Draft.Title))
                    {
                        return CalbedexColors.Black;
                    }
                    return CalbedexColors.Gray;
                }
            }
        }
    }
}
