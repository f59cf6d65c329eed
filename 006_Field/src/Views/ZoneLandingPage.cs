/*
 * Shows the landing page for one zone. When internet is available, the landing data comes from the
 * web service; otherwise it is built from the project's cached task, checklist and control plan
 * registration lists. Both paths end in SetLandingData, which first merges in pending outbox
 * actions tagged with this zone and then hands the data to the base page. The constructor runs
 * Update only after ZoneName is set, because both load paths read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;


namespace Field.Views
{
    public sealed class ZoneLandingPage : LandingPage
    {
        public string ZoneName { get; }


        public ZoneLandingPage(string zoneName, bool showRegistrations = true, bool openedWithQRCode = false) :
            base(zoneName, showRegistrations, openedWithQRCode)
        {
            InfoSectionName = L.T("Zone information", null);
            ZoneName = zoneName;
            // Must stay after the ZoneName assignment, since Update passes ZoneName to whichever
            // load path it picks.
            Update();
        }


        protected override void Update()
        {
            // Connectivity is checked on each call, so a later Update can switch between the
            // remote and cached paths.
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                LoadRemoteData(ZoneName);
            }
            else
            {
                GetDataFromCaches(ZoneName);
            }
        }


        /// <summary>
        /// Declared async void, so callers cannot await it; every failure must be caught in this
        /// method.
        /// </summary>
        private async void LoadRemoteData(string zoneName)
        {
            // The loading status appears only on the first load, so later refreshes replace the
            // data without a visible busy state.
            if (IsFirstLoad)
            {
                UpdateStatus(true);
            }

            try
            {
                ResponseAPP_LandingData remoteData = await WS.Field.GetZoneLandingDataAsync(zoneName);

                APP_LandingData landingData = remoteData.Value;
                // A response with a null Value leaves the page showing its previous data.
                if (landingData != null)
                {
                    Properties = landingData.Properties;
                    // ShowProperties is only ever set to true here, and only when some property
                    // group has entries; it is never reset to false.
                    if (Properties?.Any(x => x.Properties.Any()) ?? false)
                    {
                        ShowProperties = true;
                    }

                    SetLandingData(landingData);
                }
            }
            catch (Exception e)
            {
                HandleLoadRemoteDataException(e);
            }
        }

        protected override void SetLandingData(APP_LandingData landingData)
        {
            // Outbox actions pass through FilterActionByZone before the base page renders the
            // data, so unsent local changes for this zone appear on both load paths.
            AddOutboxItemsToLandingData(landingData, FilterActionByZone);
            base.SetLandingData(landingData);
        }

        private async void GetDataFromCaches(string zoneName)
        {
            if (IsFirstLoad)
            {
                UpdateStatus(true);
            }

            try
            {
                // When the zone has no bounding box, all four zoom fields become null.
                var (viewLocation, zoneBoundingBox) = ZoneUtilities.GetLocationForZone(zoneName);

                // The three cache reads run one after another; any failure jumps to the catch
                // below with no landing data set.
                int taskCount = await GetTaskCount(zoneName);
                (int checklistCount, int completedChecklistCount) = await GetChecklistCounts(zoneName);
                List<ControlPlanItemIDsTuple> controlPlanItemIDs = await GetControlPlanItemIDs(zoneName);

                APP_LandingData landingData = new APP_LandingData
                {
                    Location2 = viewLocation,
                    ZoomBoundingBoxMinX = zoneBoundingBox?.Min.X,
                    ZoomBoundingBoxMinY = zoneBoundingBox?.Min.Y,
                    ZoomBoundingBoxMaxX = zoneBoundingBox?.Max.X,
                    ZoomBoundingBoxMaxY = zoneBoundingBox?.Max.Y,
                    TaskCount = taskCount,
                    ChecklistCount = checklistCount,
                    ChecklistCompletedCount = completedChecklistCount,
                    ControlPlanItemIDs = controlPlanItemIDs
                };

                SetLandingData(landingData);
            }
            catch (Exception e)
            {
                // Only a first-load failure shows the error status; failures on later refreshes
                // are reported but leave the existing data in place.
                if (IsFirstLoad)
                {
                    ShowErrorStatus();
                }
                CrashReporting.ReportError(e);
            }
        }

        private async Task<int> GetTaskCount(string zoneName)
        {
            TaskListCache taskListCache = ProjectCache.Instance.GetZoneTaskListCache(ViewModel.ProjectID, zoneName);
            return await base.GetTaskCount(taskListCache);
        }

        private async Task<(int checklistCount, int completedChecklistCount)> GetChecklistCounts(string zoneName)
        {
            ChecklistListCache checklistListCache = ProjectCache.Instance.GetZoneChecklistListCache(ViewModel.ProjectID, zoneName, false);
            return await base.GetChecklistCounts(checklistListCache);
        }

        private async Task<List<ControlPlanItemIDsTuple>> GetControlPlanItemIDs(string zoneName)
        {
            ControlPlanRegistrationListCache controlPlanRegistrationListCache =
                ProjectCache.Instance.GetZoneControlPlanRegistrationListCache(ViewModel.ProjectID, zoneName);
            return await base.GetControlPlanItemIDs(controlPlanRegistrationListCache);
        }

        protected override async void ShowControlPlan(APP_ControlPlan controlPlan)
        {
            List<int> ids = this.ControlPlanToItemIDs[controlPlan.ID];
            APP_Zone zone = ProjectCache.Instance.ProjectConfiguration.GetZoneByName(ZoneName);
            int? buildingBaseID = zone?.BuildingBaseID;
            // Relative measurement is offered only when the zone's mesh has positions; an unknown
            // zone yields false and a null building base ID.
            bool showRelativeMeasure = zone?.LatLonZoneMesh?.Positions?.Any() ?? false;

            await Navigation.PushAsyncFixed(new ControlPlanPage(controlPlan.ID, ZoneName, buildingBaseID, ids, showRelativeMeasure));
        }


        protected override void ShowElementInfo()
        {
            Popups.ElementInfoPage elementInfoPage = new Popups.ElementInfoPage(Properties);
            // The handler is attached before the popup is pushed, so the Popped event cannot be
            // missed.
            elementInfoPage.Popped += OnElementInfoPopped;
            Navigation.PushPopupAsyncFixed(elementInfoPage, true);
        }

        /// <summary>
        /// Keeps only actions whose Zones string, split on the "|?" separator, contains an exact
        /// match for ZoneName. For example, "A|?B" matches zone "B", but "A|?BC" does not; a null
        /// Zones string excludes the action.
        /// </summary>
        private bool FilterActionByZone(IFieldSyncAction action)
        {
            string zonesString = action.Zones;
            if (zonesString == null)
            {
                return false;
            }
            var zones =
                zonesString.Split(new[] { "|?" }, StringSplitOptions.RemoveEmptyEntries);

            return zones.Contains(this.ZoneName);
        }
    }
}
