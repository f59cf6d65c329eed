/*
 * Exposes the location criteria of a registration filter of type T (zones, building, level, rooms
 * and their selection types) for binding, and decides which location sections the filter popup
 * shows. Every value property reads from and writes to the wrapped filter, and setters raise
 * change notifications for the display names and visibility flags that depend on them. Changing
 * the building clears the room choice and refreshes every name and flag. Changing the level
 * rebuilds the filter's rooms from that level. Visibility combines the two lock flags fixed at
 * construction with the current project, BIM and configuration caches.
 */
using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    public class RegistrationListFilterMainViewModelBase<T>: ViewModelBase where T: RegistrationFilterBase
    {
        /// <summary>
        /// Assigned once in the constructor; every value property delegates to it, while the
        /// display getters use null-conditional access and so tolerate a null filter.
        /// </summary>
        private T Filter;
        
        /// <summary>
        /// When set, ShowZone and ShowRoom are false and ShowBuilding is false, whatever the caches
        /// hold.
        /// </summary>
        protected readonly bool IsZoneLocked;
        protected readonly bool IsBuildingLocked;

        public List<string> Zones
        {
            // Only ZoneNames is notified; the visibility flags do not depend on the zone list.
            get => Filter.Zones;
            set
            {
                Filter.Zones = value;
                OnPropertyChanged(nameof(ZoneNames));
            }
        }

        /// <summary>
        /// Rooms belong to a building, so the room selection is reset, then all names and Show
        /// flags are re-raised because ShowLevel, ShowZone and ShowRoom all read the building.
        /// </summary>
        public FilterBuildingItem Building
        {
            get => Filter.Building;
            set
            {
                Filter.Building = value;
                Filter.ResetRoom();
                UpdateLocationFilterVisibility();
            }
        }

        /// <summary>
        /// Order matters: the room reset (only under ShowAllWithout) and UpdateRoomsFromLevel run
        /// before RoomNames and ShowRoom are raised, so bindings read the rebuilt rooms and the
        /// ShowRoom result for the new level.
        /// </summary>
        public ViewLevel Level
        {
            get => Filter.Level;
            set
            {
                Filter.Level = value;

                OnPropertyChanged(nameof(LevelName));

                // Reset room filter when the level changes under a "show all without" level filter
                if (Filter.LevelSelectionType == FilterSelectionType.ShowAllWithout)
                {
                    Filter.ResetRoom();
                }

                Filter.UpdateRoomsFromLevel();

                OnPropertyChanged(nameof(RoomNames));
                OnPropertyChanged(nameof(ShowRoom));
            }
        }

        public List<FilterRoomItem> Rooms
        {
            get => Filter.Rooms;
            set
            {
                Filter.Rooms = value;
                OnPropertyChanged(nameof(RoomNames));
            }
        }

        /// <summary>
        /// Null filter names pass straight to GetDefaultValueFormattedString.
        /// </summary>
        public FormattedString ZoneNames => CalbedexUtil.GetDefaultValueFormattedString(Filter?.ZoneNames);

        public FormattedString BuildingName => CalbedexUtil.GetDefaultValueFormattedString(Filter?.BuildingName);

        public FormattedString RoomNames => CalbedexUtil.GetDefaultValueFormattedString(Filter?.RoomNames);

        public string LevelName => Filter?.LevelName;

        /// <summary>
        /// A null building list counts as empty through the "?.Any() == true" test, so the building
        /// section stays hidden.
        /// </summary>
        public bool ShowBuilding => !UserCache.Instance.ProjectItemCache.CurrentProject.IsFieldPunchlist && !IsZoneLocked && !IsBuildingLocked && ProjectCache.Instance.Bim.Buildings?.Any() == true;

        public bool ShowLevel => Building?.Building != null;

        /// <summary>
        /// Hidden when zones are locked, when buildings are filtered as "show all without", or when
        /// the chosen building is a map (unless the project is infrastructure), and whenever the
        /// configuration has no zone layers.
        /// </summary>
        public bool ShowZone => !IsZoneLocked &&
                                BuildingSelectionType != FilterSelectionType.ShowAllWithout &&
                                (Building?.IsMap != true || UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure) &&
                                ProjectCache.Instance.ProjectConfiguration.ZoneLayers?.Any() == true;

        /// <summary>
        /// Needs a selected BIM building, a level selection other than ShowAllWithout, and at least
        /// one room entry with HasRooms on the current level; with Level null any entry qualifies,
        /// with Level.ID 5 only entries whose LevelID is 5. A null Rooms list yields false through
        /// "?? false".
        /// </summary>
        public bool ShowRoom => !IsZoneLocked &&
                                Building?.Building != null &&
                                LevelSelectionType != FilterSelectionType.ShowAllWithout &&
                                (ProjectCache.Instance.Bim.GetBuildingData(Building.Building.BaseID).Rooms?.Any(roomData => (Level == null || Level.ID == roomData.LevelID) && roomData?.HasRooms == true) ?? false);



        public bool ShowType => TaskUtilities.MoreThanOneTemplateAvailable();

        /// <summary>
        /// Selection-type setters write through without raising any notification, so dependent
        /// flags such as ShowZone and ShowRoom refresh only when another setter re-raises them.
        /// </summary>
        public FilterSelectionType BuildingSelectionType
        {
            get => Filter.BuildingSelectionType;
            set => Filter.BuildingSelectionType = value;
        }

        public FilterSelectionType LevelSelectionType
        {
            get => Filter.LevelSelectionType;
            set => Filter.LevelSelectionType = value;
        }

        public FilterSelectionType ZoneSelectionType
        {
            get => Filter.ZoneSelectionType;
            set => Filter.ZoneSelectionType = value;
        }

        public FilterSelectionType RoomSelectionType
        {
            get => Filter.RoomSelectionType;
            set => Filter.RoomSelectionType = value;
        }

        public RegistrationListFilterMainViewModelBase(T filter, bool isZoneLocked = false, bool isBuildingLocked = false)
        {
            PageTitle = L.T("Filter");

            Filter = filter;
            IsZoneLocked = isZoneLocked;
            IsBuildingLocked = isBuildingLocked;

            // Raised once up front so bindings pick up the names and flags of the filter as passed
            // in.
            UpdateLocationFilterVisibility();
        }

        /// <summary>
        /// Raises the four display names and all five Show flags together; used after construction
        /// and after a building change.
        /// </summary>
        private void UpdateLocationFilterVisibility()
        {
            OnPropertyChanged(nameof(ZoneNames));
            OnPropertyChanged(nameof(BuildingName));
            OnPropertyChanged(nameof(LevelName));
            OnPropertyChanged(nameof(RoomNames));

            OnPropertyChanged(nameof(ShowBuilding));
            OnPropertyChanged(nameof(ShowLevel));
            OnPropertyChanged(nameof(ShowZone));
            OnPropertyChanged(nameof(ShowRoom));
            OnPropertyChanged(nameof(ShowType));
        }
    }
}
