/*
 * Decides which control plan registrations and registration actions are shown by combining plan
 * item IDs, selected check statuses, registration types and the base class's location tests. Built
 * from a plan, it keeps the IDs of plan items that have no attached checklist type; built from a
 * plan type, it starts with an empty ID list. The status selection starts null, which lets all
 * statuses pass, and UpdateFilter seeds it with the plan type's defaults before the first add or
 * remove. Clone copies every list, and GetPrettyDescription turns the active criteria into short
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using NordeBexLib.Domain;
using Field.Definitions;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using static Common.Utilities.L;


namespace Field.Models
{
    public class ControlPlanRegistrationFilter : RegistrationFilterBase, IItemFilter<ControlPlanRegistrationCompactItem>
    {
        /// <summary>
        /// List of itemIDs to filter for.
        /// </summary>
        public List<int> ItemIDs { get; set; } = new List<int>();
        /// <summary>
        /// True when the list is null or empty.
        /// </summary>
        public bool NoItemIDs => ItemIDs?.Any() != true;
        /// <summary>
        /// Type of <see cref="ControlPlan"/>s to show.
        /// </summary>
        public ControlPlanTypeEnum PlanType { get; set; }
        /// <summary>
        /// Filter for <see cref="APP_ControlPlanRegistration"/>s of this plan. When null, no <see cref="ControlPlan"/>s will be 
        /// excluded by this requirement.
        /// </summary>
        public int? PlanID { get; set; }

        /// <summary>
        /// Null means no status restriction; Contains and IncludeItem both treat null as a match.
        /// </summary>
        public List<CombinedCheckStatusEnum> SelectedStatus { get; set; }

        public List<ControlPlanRegistrationTypeEnum> SelectedControlPlanRegistrationTypes { get; set; }

        public RegistrationSorting Sort { get; set; }
        public int RegistrationTypeCount => SelectedControlPlanRegistrationTypes?.Count() ?? 0;
        public int StatusCount => SelectedStatus?.Count() ?? 0;
        #region Constructors
        public ControlPlanRegistrationFilter(ControlPlanTypeEnum planType)
        {
            PlanType = planType;
        }
        public ControlPlanRegistrationFilter(APP_ControlPlan plan)
        {
            PlanID = plan.ID;
            PlanType = plan.PlanType;
            ItemIDs = plan.GetAllItems().Where(item => item.AttachedChecklistTypeIdentifier == null).Select(item => item.ID).ToList();
        }
        #endregion
        #region Public methods
        public bool IsFiltering(bool excludeFolder = false)
        {
            if (excludeFolder) return false;
            // With excludeFolder set this is always false; otherwise any item ID counts as
            // filtering, so a filter built from a plan that has plain items is always filtering.
            return base.IsFiltering() || ItemIDs?.Count > 0;
        }
        /// <summary>
        /// Returns true if the <see cref="ItemIDs"/> array contains the provided itemID. False otherwise.
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public bool Contains(int itemID)
        {
            // A null ID list matches no item.
            if (ItemIDs == null) return false;
            return ItemIDs.Contains(itemID);
        }

        public bool Contains(List<int> itemIDs)
        {
            // A null argument passes; otherwise every ID must be in ItemIDs, and an empty argument
            // passes because All over no elements is true.
            if (itemIDs == null) return true;
            return itemIDs.All(Contains);
        }

        public bool Contains(CombinedCheckStatusEnum status)
        {
            return SelectedStatus?.Contains(status) ?? true;
        }

        public SortType GetSortOrder()
        {
            return SortType.DateDescending;
        }

        public void AddFilter(CombinedCheckStatusEnum status)
        {
            // Needs SelectedStatus to be non-null; UpdateFilter ensures this before calling.
            if(!SelectedStatus.Contains(status))
            SelectedStatus.Add(status);
        }

        public void RemoveFilter(CombinedCheckStatusEnum status)
        {
            SelectedStatus?.Remove(status);
        }

        public void UpdateFilter(bool addStatus, CombinedCheckStatusEnum status)
        {
            // Seeding with the defaults first means removing one status from an unset filter
            // leaves the other defaults selected instead of an empty list.
            if (SelectedStatus == null) SelectedStatus = RegistrationUtilities.GetDefaultCombinedCheckStatusFilter(PlanType);
            if (addStatus)  AddFilter(status);
            else RemoveFilter(status);
         }

        #endregion
        #region IFilter Implementation
        public IItemFilter<ControlPlanRegistrationCompactItem> Clone()
        {
            // Lists are copied, so editing the clone leaves the original alone.
            return new ControlPlanRegistrationFilter(PlanType)
            {
                ItemIDs = ItemIDs?.ToList(),
                PlanID = PlanID,

                Zones = Zones?.ToList(),
                Building = Building,
                Level = Level,
                Rooms = Rooms?.ToList(),
                ElementUniqueID = ElementUniqueID,
                RoomExternalID = RoomExternalID,

                BuildingSelectionType = BuildingSelectionType,
                LevelSelectionType = LevelSelectionType,
                ZoneSelectionType = ZoneSelectionType,
                RoomSelectionType = RoomSelectionType,

                SelectedStatus = SelectedStatus?.ToList(),
                SelectedControlPlanRegistrationTypes = SelectedControlPlanRegistrationTypes?.ToList(),
                Sort = Sort
            };
        }

        public bool IncludeItem(ControlPlanRegistrationCompactItem item)
        {

            // Null status or type selections accept every item.
            var isSelectedStatus = SelectedStatus?.Contains(item.Status) ?? true;
            var isRegistrationType = SelectedControlPlanRegistrationTypes?.Contains(item.Type) ?? true;
            // At least one of the item's control plan item IDs must be in ItemIDs, so with empty
            // or null ItemIDs no registration passes.
            var isPlan = item.ControlPlanItemIDs.Any(Contains);
            if (isSelectedStatus && isPlan && isRegistrationType)
            {
                // Location tests use the attached checklist's planned zone name, or null when
                // there is no checklist.
                if (HasZone(item.Location, item.Checklist?.PlannedZoneName))
                {
                    if (HasBuilding(item.Location, item.Checklist?.PlannedZoneName))
                    {
                        if (HasLevel(item.Location, item.Checklist?.PlannedZoneName))
                        {
                            if (HasRoom(item.Location, item.Checklist?.PlannedZoneName) && HasElementUniqueID(item.Location) && HasRoomExternalID(item.Location))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public bool IncludeItem(ControlPlanRegistrationAction action)
        {
            // An action passes when any stored item ID satisfies HasItemID; null or empty ItemIDs
            // exclude every action.
            return ItemIDs?.Any(action.HasItemID) == true;
        }

        public string GetPrettyDescription()
        {
            // Example: one registration type and two statuses give a count of 3, so the names are
            // joined; a count of four or more returns the single "filtered" text.
            var count = RegistrationTypeCount + StatusCount + ZoneCount + BuildingCount + LevelCount;
            if (count == 0) return "";
            if (count > 3) return T("filtered");

            string sep = ", ";
            var comboSep = ", ";
            var registrationType = comboSep.Join(SelectedControlPlanRegistrationTypes?.Select(RegistrationUtilities.ControlPlanRegistrationTypeToString));
            var status = sep.Join(SelectedStatus?.Select(RegistrationUtilities.CombinedCheckStatusToString));

            string building = BuildingCount != 0 ? BuildingName : string.Empty;
            string level = LevelCount != 0 ? LevelName : string.Empty;
            string zone = ZoneCount != 0 ? ZoneNames : string.Empty;
            var room = RoomCount != 0 ? RoomNames : "";

            return ", ".Join(registrationType, status, building, level, zone, room);
        }
        #endregion
    }
}
