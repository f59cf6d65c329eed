/*
 * Backs a 3D zone view: the constructor looks up a zone by ID in the project cache, builds a
 * building/level selection from it, and turns the zone's world mesh into 2D points.
 * LoadActivityOverview fetches the zone's activities from the web service, and SetListData then
 * turns them into list rows, so SetListData has nothing to show until the fetch has finished.
 * LoadThreeDViewer loads the building model through Loader. It remembers which building it loaded,
 * so later calls can reuse the model and just raise BuildingLoaded again.
 */
using Common;
using Common.BimEngine;
using Common.ViewModels;
using RalsaRo.Geometry2D;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class Activity3DOverviewViewModel : ViewModelBase
    {
        private ObservableCollection<ActivityItem> itemsSource = new ObservableCollection<ActivityItem>();

        public BimSelection Selection;
        public APP_Zone Zone;
        /// <summary>
        /// Flat 2D outline of the zone, empty when the zone or its mesh is missing.
        /// </summary>
        public List<Double2> ZoneWorldCoordinates;

        /// <summary>
        /// ID of the building last asked for, or -1 when nothing is loaded or the last load failed.
        /// </summary>
        private int Loaded3DBuilding = -1;

        // Events
        public event EventHandler BuildingLoaded;

        public event EventHandler FailedLoadingBuilding;

        public Loader.LoadedModelData FreeModelData { get; private set; }

        public int ViewFilterID { get; set; }

        public APP_ActivityItemsForZone ZoneActivities { get; private set; }

        public ObservableCollection<ActivityItem> ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public Activity3DOverviewViewModel(int zoneID)
        {
            // Get zone
            PageTitle = "Zone 3D";
            Zone = ProjectCache.Instance.ProjectConfiguration?.GetZone(zoneID);

            // Set up selection from zone
            if (Zone != null)
            {
                Selection = BimSelection.From(Zone.BuildingBaseID, null, Zone.LevelExternalID);
            }

            // Get world coordinates of zone
            var coordinates = new List<Double2>();

            // Positions holds x and y values one after another, so the loop steps by two; for
            // example [1, 2, 3, 4] gives points (1, 2) and (3, 4).
            for (var p = 0; p < (Zone?.WorldZoneMesh?.Positions.Count ?? 0); p += 2)
            {
                coordinates.Add(new Double2(Zone.WorldZoneMesh.Positions[p], Zone.WorldZoneMesh.Positions[p + 1]));
            }

            ZoneWorldCoordinates = coordinates;
        }

        public async Task LoadActivityOverview()
        {
            try
            {
                // If this throws, even because Zone is null, the error is only written to the
                // console and ZoneActivities keeps its previous value.
                ZoneActivities = (await WS.Field.GetActivitiesForZoneAsync(Zone.ID)).Value;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void SetListData()
        {
            if (ZoneActivities == null) return;

            ItemsSource = new ObservableCollection<ActivityItem>(ZoneActivities.Activities
                .Select(a => new ActivityItem(a)));
        }

        /// <summary>
        /// With no selection (zone not found), this fails at once. A reload happens when forced,
        /// when the building changed, or when no model is held. The building ID is recorded before
        /// loading, and the error callback resets it to -1 so the next call tries again.
        /// </summary>
        public void LoadThreeDViewer(bool force = false)
        {
            if (Selection == null)
            {
                FailedLoadingBuilding?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (force || Selection.Building.ID != Loaded3DBuilding || FreeModelData == null)
            {
                Loaded3DBuilding = Selection.Building.ID;

                Loader.Load(Selection.BuildingBaseID,
                    lmd =>
                    {
                        FreeModelData = lmd;
                        BuildingLoaded?.Invoke(this, EventArgs.Empty);
                    },
                    err =>
                    {
                        Loaded3DBuilding = -1;
                        FailedLoadingBuilding?.Invoke(this, EventArgs.Empty);
                    }
                );
            }
            else if (FreeModelData != null)
            {
                BuildingLoaded?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
