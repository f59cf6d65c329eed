/*
 * Holds the location part of a registration filter: a building, a level, zones and rooms, each
 * paired with a FilterSelectionType that decides whether all items pass, only the selected ones,
 * or the selected ones plus items lacking that location part. The display properties turn this
 * state into names and counts. The protected Has* predicates test a LocationCompactItem, with an
 * optional planned zone name, against one dimension each, for derived filters to combine.
 * Assigning Building resets the level and may clear zones, and the room update methods trim Rooms
 * to the chosen level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using static Common.Utilities.L;
using static Field.Caching.UserCache;

namespace Field.Models
{
    public abstract class RegistrationFilterBase : IFilter
    {
        public List<string> Zones { get; set; }

        private FilterBuildingItem _building;

        /// <summary>
        /// The setter always clears Level and puts LevelSelectionType back to ShowAll. It clears
        /// zones only when BuildingSelectionType is already ShowAllWithout, or when the project is
        /// not infrastructure and the new building is a map. So BuildingSelectionType must be set
        /// before Building for that reset to take effect.
        /// </summary>
        public FilterBuildingItem Building
        {
            get => _building;
            set
            {
                _building = value;
                Level = null;
                LevelSelectionType = FilterSelectionType.ShowAll;
                if (BuildingSelectionType == FilterSelectionType.ShowAllWithout ||  (!Instance.ProjectItemCache.CurrentProject.IsInfrastructure && _building?.IsMap == true))
                {
                    Zones = null;
                    ZoneSelectionType = FilterSelectionType.ShowAll;
                }
            }
        }

        public ViewLevel Level { get; set; }

        public List<FilterRoomItem> Rooms { get; set; }
        public string ElementUniqueID { get; set; }
        public string RoomExternalID { get; set; }

        /// <summary>
        /// With no zones it reads "Without zone" for any type but ShowAll. Otherwise it joins the
        /// zone names, and ShowAllWithout prefixes them, so ["A","B"] gives "Without zone, A, B".
        /// </summary>
        public string ZoneNames
        {
            get
            {
                if (Zones?.Any() != true)
                {
                    return ZoneSelectionType != FilterSelectionType.ShowAll ? T("Without zone") : T("All");
                }
                
                if (ZoneSelectionType != FilterSelectionType.ShowAllWithout)
                {
                    return Zones.Join(", ");
                }

                return T("Without zone") + ", " + Zones.Join(", ");
            }
        }

        public string RoomNames
        {
            get
            {
                if (Rooms?.Any() != true)
                {
                    return RoomSelectionType != FilterSelectionType.ShowAll ? T("Without room") : T("All");
                }

                if (RoomSelectionType != FilterSelectionType.ShowAllWithout)
                {
                    // Null entries are passed to Join as null rather than skipped.
                    return Rooms.Select(room => room == null ? null : RoomUtilities.GetDisplayName(room.Room)).Join(", ");
                }

                return T("Without room") + ", " + Rooms.Select(room => room == null ? null : RoomUtilities.GetDisplayName(room.Room)).Join(", ");
            }
        }

        public string BuildingName
        {
            get
            {
                switch (BuildingSelectionType)
                {
                    case FilterSelectionType.ShowAllWithout:
                        return T("Without building");
                    case FilterSelectionType.ShowAll:
                        return T("All");
                    case FilterSelectionType.ShowSelectedItems:
                        // ShowSelectedItems expects Building to be assigned.
                        return Building.Name;

                    default:
                        throw new ArgumentOutOfRangeException("BuildingSelectionType");
                }
            }
        }

        /// <summary>
        /// Null zones are not counted, and ShowAllWithout adds one for the "without" option, so
        /// ["A", null] with ShowAllWithout counts 2.
        /// </summary>
        public int ZoneCount
        {
            get
            {
                var count = Zones?.Count(z => z != null) ?? 0;
                if (ZoneSelectionType == FilterSelectionType.ShowAllWithout)
                {
                    return count + 1;
                }
                return count;
            }
        }

        /// <summary>
        /// These counts say only whether the dimension restricts anything, not how many items are
        /// selected.
        /// </summary>
        public int BuildingCount => BuildingSelectionType == FilterSelectionType.ShowAll ? 0 : 1;

        public int LevelCount => LevelSelectionType == FilterSelectionType.ShowAll ? 0 : 1;

        public int RoomCount
        {
            get
            {
                var count = Rooms?.Count(z => z != null) ?? 0;
                if (RoomSelectionType == FilterSelectionType.ShowAllWithout)
                {
                    return count + 1;
                }
                return count;
            }
        }

        /// <summary>
        /// A set Level supplies the name whatever LevelSelectionType holds.
        /// </summary>
        public string LevelName => Level?.Name ?? (LevelSelectionType != FilterSelectionType.ShowAll ? T("Without level") : T("All"));

        public FilterSelectionType BuildingSelectionType { get; set; }

        public FilterSelectionType LevelSelectionType { get; set; }

        public FilterSelectionType ZoneSelectionType { get; set; }

        public FilterSelectionType RoomSelectionType { get; set; }

        /// <summary>
        /// A location passes under ShowAll, when any of its zones is in Zones, or when the planned
        /// zone is in Zones. Under ShowAllWithout it also passes when it has no zones and no
        /// planned zone. For example, with Zones ["A"], a location in ["B"] with planned zone "A"
        /// passes.
        /// </summary>
        protected bool HasZone(LocationCompactItem location, string plannedZoneName = null)
        {
            var includedLocationWithoutZone = ZoneSelectionType == FilterSelectionType.ShowAllWithout && location?.Zones?.Any() != true && string.IsNullOrWhiteSpace(plannedZoneName);
            var hasLocationZone = location?.Zones?.Any(lz => Zones?.Any(z => lz == z) == true) == true;
            var hasSelectedZone = !string.IsNullOrWhiteSpace(plannedZoneName) && Zones?.Any(x => x == plannedZoneName) == true;

            return ZoneSelectionType == FilterSelectionType.ShowAll || includedLocationWithoutZone || hasLocationZone || hasSelectedZone;
        }

        /// <summary>
        /// Infrastructure locations are never treated as lacking a building. A map building accepts
        /// them even when the type is not ShowSelectedItems. A null location passes when its
        /// planned zone is in Zones.
        /// </summary>
        protected bool HasBuilding(LocationCompactItem location, string plannedZoneName = null)
        {
            var hasPlannedZone = !string.IsNullOrWhiteSpace(plannedZoneName);
            var locationType = LocationUtilities.ToLocationType(location?.LocationTypeID);
            var isInfraLocation = locationType == LocationType.Infrastructure;
            var includedWithoutBuilding = BuildingSelectionType == FilterSelectionType.ShowAllWithout && (location == null || (location.BuildingBaseID == 0 && !isInfraLocation)) && !hasPlannedZone;
            var hasSelectedBuilding = BuildingSelectionType == FilterSelectionType.ShowSelectedItems && (location != null && Building?.Building?.BaseID == location.BuildingBaseID);
            var selectingMapBuilding = Building?.IsMap == true && isInfraLocation;
            var hasInfraZone = location == null && hasPlannedZone && Zones?.Any(x => x == plannedZoneName) == true;
            return BuildingSelectionType == FilterSelectionType.ShowAll || includedWithoutBuilding || hasSelectedBuilding || selectingMapBuilding || hasInfraZone;
        }

        protected bool HasLevel(LocationCompactItem location, string plannedZoneName = null)
        {
            var includedWithoutLevel = LevelSelectionType == FilterSelectionType.ShowAllWithout && string.IsNullOrWhiteSpace(location?.LevelExternalID) && string.IsNullOrWhiteSpace(plannedZoneName);
            // Outside ShowAllWithout this is also true when both sides are null, so with Level null
            // it matches every location that has no level.
            var hasLevel = (Level != null || LevelSelectionType != FilterSelectionType.ShowAllWithout) && Level?.ExternalID == location?.LevelExternalID;
            // The planned zone counts only when there is no location, as in HasBuilding.
            var hasInfraZone = location == null && !string.IsNullOrWhiteSpace(plannedZoneName) && Zones?.Any(x => x == plannedZoneName) == true;
            return LevelSelectionType == FilterSelectionType.ShowAll || includedWithoutLevel || hasLevel || hasInfraZone;
        }

        /// <summary>
        /// Unlike HasBuilding and HasLevel, a planned zone in Zones passes here even when a
        /// location is given.
        /// </summary>
        protected bool HasRoom(LocationCompactItem location, string plannedZoneName = null)
        {
            var includedWithoutRoom = RoomSelectionType == FilterSelectionType.ShowAllWithout && string.IsNullOrWhiteSpace(location?.RoomExternalID) && string.IsNullOrWhiteSpace(plannedZoneName);
            // A null entry in Rooms, or one without a Room, matches a location with no
            // RoomExternalID and also a null location.
            var hasRoom = Rooms?.Any(room => room?.Room?.UniqueID == location?.RoomExternalID) == true;
            var hasInfraZone = !string.IsNullOrWhiteSpace(plannedZoneName) && Zones?.Any(x => x == plannedZoneName) == true;
            return RoomSelectionType == FilterSelectionType.ShowAll || includedWithoutRoom || hasRoom || hasInfraZone;
        }

        protected bool HasElementUniqueID(LocationCompactItem location)
        {
            // A null ElementUniqueID means no restriction.
            return ElementUniqueID == null || ElementUniqueID == location?.ElementUniqueID;
        }

        protected bool HasRoomExternalID(LocationCompactItem location)
        {
            // A null RoomExternalID means no restriction, as with ElementUniqueID.
            return RoomExternalID == null || RoomExternalID == location?.RoomExternalID;
        }

        /// <summary>
        /// Only selected values are checked, so ShowAllWithout with nothing selected returns false.
        /// </summary>
        public virtual bool IsFiltering()
        {
            return Zones?.Any() == true ||
                   Building?.Building != null || 
                   Level != null ||
                   Rooms?.Any() == true;
        }

        /// <summary>
        /// The types are reset before Building is assigned so the setter does not clear zones
        /// through ShowAllWithout. This lets removeZoneAndRoom false keep zones and rooms.
        /// </summary>
        public void RemoveLocationFiltering(bool removeZoneAndRoom = true)
        {
            BuildingSelectionType = FilterSelectionType.ShowAll;
            LevelSelectionType = FilterSelectionType.ShowAll;
            Building = null;
            Level = null;
            if (removeZoneAndRoom)
            {
                ZoneSelectionType = FilterSelectionType.ShowAll;
                Zones = null;

                ResetRoom();
            }
        }

        /// <summary>
        /// A level without a building yields null, and a building without a level selects the whole
        /// building.
        /// </summary>
        public BimSelection GetSelection()
        {
            if (Building?.Building != null && Level != null)
            {
                return BimSelection.From(Building.Building.BaseID, Level);
            }
            else if (Building?.Building != null)
            {
                return BimSelection.From(Building.Building.BaseID);
            }
            else
            {
                return null;
            }
        }

        public void ResetRoom()
        {
            RoomSelectionType = FilterSelectionType.ShowAll;
            Rooms = null;
        }

        /// <summary>
        /// Under ShowAll the rooms stay untouched. Otherwise null entries and rooms whose LevelIDs
        /// contain Level.ID are kept. With Level null only null entries survive, so [null, R1]
        /// becomes [null], which SetRoomsFromLevel turns into an empty list.
        /// </summary>
        public void UpdateRoomsFromLevel()
        {
            if (Rooms == null || !Rooms.Any())
            {
                return;
            }

            if (LevelSelectionType == FilterSelectionType.ShowAll)
            {
                return;
            }

            List<FilterRoomItem> roomsFromLevel = Rooms.Where(room => room == null || (Level != null && room.LevelIDs.Contains(Level.ID))).ToList();

            SetRoomsFromLevel(roomsFromLevel);
        }

        /// <summary>
        /// This overload takes the level from selection and ignores LevelSelectionType. Selection
        /// must be non-null whenever Rooms has entries.
        /// </summary>
        public void UpdateRoomsFromLevel(BimSelection selection)
        {
            if (Rooms == null || !Rooms.Any())
            {
                return;
            }

            List<FilterRoomItem> roomsFromLevel = Rooms.Where(room => room == null || (selection.Level != null && room.LevelIDs.Contains(selection.Level.ID))).ToList();
            SetRoomsFromLevel(roomsFromLevel);
        }

        private void SetRoomsFromLevel(List<FilterRoomItem> roomsFromLevel)
        {
            // A list holding only a null entry becomes empty, and ShowSelectedItems becomes
            // ShowAllWithout. For example, [null] with ShowSelectedItems gives an empty list with
            // ShowAllWithout, which RoomNames shows as "Without room".
            if (roomsFromLevel.Count == 1 && roomsFromLevel.First() == null)
            {
                roomsFromLevel.RemoveAt(0);
                if (RoomSelectionType == FilterSelectionType.ShowSelectedItems)
                {
                    RoomSelectionType = FilterSelectionType.ShowAllWithout;
                }
            }
            else if (!roomsFromLevel.Any())
            {
                // If no room is left on the level, room filtering is switched off instead of
                // matching nothing.
                RoomSelectionType = FilterSelectionType.ShowAll;
            }
            Rooms = roomsFromLevel;
        }

    }
}
