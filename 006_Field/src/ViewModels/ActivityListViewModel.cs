/*
 * Loads the current user's activities from the web service and shows them as a grouped, selectable
 * list. The constructor wires pull-to-refresh and the refresh button to Update, and also starts
 * Update on a background task straight away. Update checks connectivity and fetches the
 * activities. SetUpListItems then turns the four status groups into ItemGroups through ToItemGroup
 * and ToListItem and hands them to SetCollectionFromList.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Service;
using Field.Services;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class ActivityListViewModel : SelectItemViewModel
    {
        public ActivityListViewModel()
        {
            PageTitle = L.T("Activities");

            //For Pull To Refresh
            IsPullToRefreshEnabled = true;
            PullToRefreshCommand = new Command(async () =>
            {
                IsPullingToRefresh = true;
				await Update();
            });

            //For refresh button
            ShowRefreshButton = true;
            RefreshCommand = new Command(() => { Update(); });

            // Starts the first load on the thread pool, so the constructor returns before any data
            // arrives.
            Task.Run(Update);
        }

        public async Task Update()
        {
            // Without a connection it returns before the loading state is set, so whatever list is
            // already shown stays as it is.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                ShowErrorStatus(L.T("No internet connection"));
                return;
            }

            UpdateStatus(loading: true);

            try
            {
                APP_UserActivities userActivities = (await WS.Field.GetUserActivitiesAsync()).Value;
                SetUpListItems(userActivities);
                UpdateStatus(loading: false);
                NoData = GroupedItems.Count == 0;
                UpdateNoData(loading: false, pullRefresh: false, message: L.T("No activities"));
            }
            catch (Exception e)
            {
                NoData = true;
                UpdateStatus(loading: false);
                // A null message is passed here, unlike the offline case above, which supplies its
                // own text.
                ShowErrorStatus(null);
                // Every exception is reported, including failures from building the list as well
                // as from the service call.
                CrashReporting.ReportError(e);
            }
        }

        private void SetUpListItems(APP_UserActivities userActivities)
        {
            List<ItemGroup> listItems = new List<ItemGroup>();

            // Groups without entries are skipped so no empty section appears. The order of these
            // checks fixes the section order: ongoing, can be started, upcoming, finished.
            if (userActivities.StartedActivityItemsGroup.Count > 0)
            {
                listItems.Add(ToItemGroup(userActivities.StartedActivityItemsGroup, L.T("Ongoing (plural)")));
            }
            if (userActivities.ReadyActivityItemsGroup.Count > 0)
            {
                listItems.Add(ToItemGroup(userActivities.ReadyActivityItemsGroup, L.T("Can be started (plural)")));
            }
            if (userActivities.UpcomingActivityItemsGroup.Count > 0)
            {
                listItems.Add(ToItemGroup(userActivities.UpcomingActivityItemsGroup, L.T("Upcoming (plural)")));
            }
            if (userActivities.FinishedActivityItemsGroup.Count > 0)
            {
                listItems.Add(ToItemGroup(userActivities.FinishedActivityItemsGroup, L.T("Finished (plural)")));
            }

            SetCollectionFromList(listItems);
        }

        private ItemGroup ToItemGroup(List<APP_ActivityItem> activities, string name)
        {
            return new ItemGroup(activities.Select(a => ToListItem(a)))
            {
                Name = name
            };
        }

        /// <summary>
        /// Activities with a roadblock get a red warning icon, while the rest get an empty image
        /// and a default Color. Data carries the activity ID, which is all a selected item exposes.
        /// </summary>
        private ListItem ToListItem(APP_ActivityItem activity)
        {
            return new ListItem()
            {
                Name = activity.Title,
                VerticalDetail = ActivityUtilities.GetDetailForActivityListItem(activity),
                Image = activity.HasRoadblock ? "WarningSmall.png" : string.Empty,
                ImageTintColor = activity.HasRoadblock ? Color.Red : new Color(),
                Data = activity.ID
            };
        }
    }
}
