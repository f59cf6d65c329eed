/*
 * Holds an activity's base data given at construction and, on pull-to-refresh, reloads it from the
 * web service by activity ID, switching the busy and no-data status around the request.
 */
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Service;
using Field.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class ActivityBaseDataViewModel : ViewModelBase
    {
        public APP_ActivityBaseData ActivityBaseData;
        /// <summary>
        /// The activity whose base data the reload asks for.
        /// </summary>
        private readonly int ActivityID;

        #region Constructors

        public ActivityBaseDataViewModel(APP_ActivityBaseData baseData, int activityID)
        {
            ActivityBaseData = baseData;
            ActivityID = activityID;
            // The command flags the refresh before awaiting Update, so the pull indicator shows
            // while the reload runs.
            PullToRefreshCommand = new Command(async () =>
            {
                IsPullingToRefresh = true;
                await Update();
            });
        }

        #endregion Constructors

        #region API

        /// <summary>
        /// If the request fails, ActivityBaseData keeps its old value and only NoDataText changes.
        /// The finally block clears busy and no-data either way.
        /// </summary>
        async Task LoadActivityBaseData()
        {
            IsBusy = NoData = true;
            SetStatusChanged();

            try
            {
                var response = await WS.Field.GetActivityBaseDataAsync(ActivityID);
                ActivityBaseData = response.Value;
            }
            catch (Exception)
            {
                NoDataText = L.T("An error occurred");
            }
            finally
            {
                IsBusy = NoData = false;
                SetStatusChanged();
            }
        }

        #endregion API

        public async Task Update()
        {
            await LoadActivityBaseData();
            IsBusy = NoData = false;
            UpdateNoData(false, false);
        }
    }
}
