/*
 * Backs a popup for choosing which buildings' drawings are kept offline and whether 3D data is
 * included. The constructor keeps the caller's selected list and subscribes to the BIM cache's
 * change event. Update adds to or removes from that list, ItemIsSelected checks membership, and
 * both match buildings by Building.BaseID. Each cache change is passed on as BuildingDataReady and
 * refreshes the no-data state. The subscription is removed in DisposeViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Utilities;

namespace Field.ViewModels.Popups
{
    internal class OfflineDrawingsViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor stores the caller's list itself, not a copy, so Update also changes the
        /// list the caller holds, unless it was null and a new one is created.
        /// </summary>
        public List<BuildingData> SelectedBuildings { get; private set; }

        private bool _Offline3DSelected;

        /// <summary>
        /// False for a null or empty selection; otherwise true only when at least one selected
        /// building has Contains3D.
        /// </summary>
        public bool Show3DSection => ((SelectedBuildings?.Any()).GetValueOrDefault()) && SelectedBuildings.Any(b => b.Building.Contains3D);
        public bool Offline3DSelected
        {
            get => _Offline3DSelected;
            set
            {
                _Offline3DSelected = value;
                OnPropertyChanged(nameof(Offline3DSelected));
            }
        }

        public BimCache BimCache => ProjectCache.Instance.Bim;
        
        public event EventHandler BuildingDataReady;
        
        public OfflineDrawingsViewModel(List<BuildingData> selectedBuildings, bool offline3D)
        {
            PageTitle = Common.Utilities.L.T("Drawings");
            SelectedBuildings = selectedBuildings;
            Offline3DSelected = offline3D;
            
            // Paired with the removal in DisposeViewModel; without it the shared cache instance
            // would keep this view model alive and keep raising BuildingDataReady.
            BimCache.CacheChanged += BimCache_CacheChanged;
            UpdateBusy();
            
            // Show3DSection is computed, so bindings only re-read it when this notification is
            // raised explicitly.
            OnPropertyChanged(nameof(Show3DSection));
        }

        /// <summary>
        /// Adding does not check for duplicates, so the same building added twice is stored twice.
        /// Removing deletes every entry with a matching BaseID, so a single remove clears both
        /// copies.
        /// </summary>
        public void Update(BuildingData building, bool add)
        {
            if (SelectedBuildings == null)
                SelectedBuildings = new List<BuildingData>();
            if (add)
                SelectedBuildings.Add(building);
            else
                SelectedBuildings.RemoveAll(b => b.Building.BaseID == building.Building.BaseID);
            
            OnPropertyChanged(nameof(Show3DSection));
        }

        public bool ItemIsSelected(BuildingData b)
        {
            // Matches by BaseID rather than by reference, so a different BuildingData object for
            // the same building counts as selected; a null list gives false.
            return SelectedBuildings?.FirstOrDefault(x => x.Building.BaseID == b.Building.BaseID) != null;
        }

        public List<BuildingData> GetBuildings()
        {
            var buildings = ProjectCache.Instance.Bim.Buildings;
            if (buildings == null) return null;
            // Returns a new list, so callers can change it without touching the cache's
            // collection; null is passed through when the cache holds no buildings.
            return buildings.ToList();
        }

        public List<string> GetDisciplines()
        {
            var disciplines = new List<string>();
            foreach (var b in ProjectCache.Instance.Bim.Buildings)
            {
                foreach (var drawing in b.GetDrawings())
                {
                    var discipline = drawing.Discipline;
                    // Skips null and empty disciplines and keeps first-seen order. List.Contains
                    // compares strings case-sensitively, so "E" and "e" are both kept.
                    if (!string.IsNullOrEmpty(discipline) && !disciplines.Contains(discipline))
                        disciplines.Add(discipline);
                }
            }
            
            return disciplines;
        }

        private void BimCache_CacheChanged(object sender, object e)
        {
            BuildingDataReady?.Invoke(null, EventArgs.Empty);
            UpdateBusy();
        }

        protected void UpdateBusy()
        {
            // NoData is true when the cache holds no buildings collection or an empty one.
            NoData = BimCache.Buildings == null || !BimCache.Buildings.Any();
            UpdateNoData(BimCache, false, Common.Utilities.L.T("No drawings"), "");
        }

        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();
            BimCache.CacheChanged -= BimCache_CacheChanged;
        }
    }
}
