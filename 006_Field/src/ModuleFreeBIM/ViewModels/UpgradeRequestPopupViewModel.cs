/*
 * Loads the country list for the upgrade request popup as soon as the view model is constructed,
 * and sends the finished request. LoadRemoteData sets NoData and IsBusy around the fetch and
 * reports the outcome through DataLoaded. SendRequest returns whether the service call completed
 * without throwing. Module and Role are plain public fields that the popup sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Field.Service;
using Field.Services;

namespace Field.ModuleFreeBIM.ViewModels
{
    public class UpgradeRequestPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// Called with true when the countries loaded and false when the fetch failed. It fires
        /// before IsBusy and NoData are updated.
        /// </summary>
        public EventHandler<bool> DataLoaded;
        public APP_FreeBimPromotionRequestModuleEnum Module;
        public List<ListItem> Countries { get; set; }

        public APP_FreeBimPromotionRequestRoleEnum? Role;

        public UpgradeRequestPopupViewModel()
        {
            LoadRemoteData();
        }

        public async void LoadRemoteData()
        {
            NoData = true;
            IsBusy = true;
            SetStatusChanged();
            var isDataLoaded = false;
            try
            {
                var countries = (await WS.Field.GetCountriesForTrialRequestAsync()).Value;
                // If the fetch fails, Countries keeps its previous value, which is null on the
                // first load.
                Countries = countries.Select(country => new ListItem { Name = country }).ToList();
                isDataLoaded = true;
            }
            catch (Exception e)
            {
                NoDataText = CalbedexUtil.IsInternetConnectivityError(e.Message) ? L.T("No connection") : L.T("An error occurred");
            }

            DataLoaded?.Invoke(this, isDataLoaded);
            IsBusy = false;
            NoData = !isDataLoaded;
            SetStatusChanged();
        }

        public async Task<bool> SendRequest(APP_FreeBimPromotionRequest request)
        {
            var succeeded = false;
            try
            {
                await WS.Field.SendFreeBimPromotionRequestAsync(request);
                succeeded = true;
            }
            catch (Exception e)
            {
                // Failures are reported here and turned into a false result instead of being
                // rethrown.
                CrashReporting.ReportError("Failed to send the trial request to Pipedrive:", e.Message);
            }

            return succeeded;
        }
    }
}
