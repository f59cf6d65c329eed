/*
 * Wraps a ControlPlanRegistrationFilter for a filter popup, adding registration-type, status and
 * sort choices on top of the base class's location fields. The type and status setters write into
 * the shared filter and notify the matching display-name property. Those properties render the
 * lists through GetListLabel with per-enum string converters. GetSortAccessory marks the current
 * sort with a checkmark. Clear resets the selections while honouring the zone and building locks.
 */
using Field.Models;
using Field.Utilities;
using Common.Extensions;
using Field.Service;
using Xamarin.Forms;
using System.Collections.Generic;

namespace Field.ViewModels.Popups
{
    class ControlPlanRegistrationFilterMainViewModel : RegistrationListFilterMainViewModelBase<ControlPlanRegistrationFilter>
    {
        public ControlPlanRegistrationFilter Filter { get; }

        public List<ControlPlanRegistrationTypeEnum> RegistrationType { get => Filter.SelectedControlPlanRegistrationTypes; set { Filter.SelectedControlPlanRegistrationTypes = value; OnPropertyChanged("RegistrationTypeNames"); } }

        public List<CombinedCheckStatusEnum> Status { get => Filter.SelectedStatus; set { Filter.SelectedStatus = value; OnPropertyChanged("StatusNames"); } }

        /// <summary>
        /// Write-only; the current value is read back through Filter.Sort or GetSortAccessory.
        /// </summary>
        public RegistrationSorting Sort { set => Filter.Sort = value; }

        /// <summary>
        /// Filter is dereferenced here without a null check, so the filter passed to the
        /// constructor must not be null.
        /// </summary>
        public FormattedString RegistrationTypeNames => Common.Utilities.CalbedexUtil.GetDefaultValueFormattedString(Filter.SelectedControlPlanRegistrationTypes.GetListLabel(
             RegistrationUtilities.ControlPlanRegistrationTypeToString));

        public FormattedString StatusNames => Common.Utilities.CalbedexUtil.GetDefaultValueFormattedString(Filter.SelectedStatus.GetListLabel(RegistrationUtilities.CombinedCheckStatusToString));

        public ControlPlanRegistrationFilterMainViewModel(ControlPlanRegistrationFilter filter, bool isZoneLocked, bool isBuildingLocked) : base(filter, isZoneLocked, isBuildingLocked)
        {
            Filter = filter;
        }

        /// <summary>
        /// If Filter.Sort is X, asking for X returns Checkmark and every other value returns None,
        /// so only the row matching the current sort is checked.
        /// </summary>
        public AccessoryType GetSortAccessory(RegistrationSorting sort)
        {
            if (Filter.Sort == sort)
                return AccessoryType.Checkmark;

            return AccessoryType.None;
        }

        public void Clear()
        {
            // Status and type are cleared whatever the locks; the location reset below uses the
            // same nesting, where a locked zone also protects the building.
            Status = null;
            RegistrationType = null;

            if (!IsZoneLocked)
            {
                ZoneSelectionType = FilterSelectionType.ShowAll;
                Zones = null;
                RoomSelectionType = FilterSelectionType.ShowAll;
                Rooms = null;

                if (!IsBuildingLocked)
                {
                    BuildingSelectionType = FilterSelectionType.ShowAll;
                    Building = null;
                }
            }

            LevelSelectionType = FilterSelectionType.ShowAll;
            Level = null;
        }

    }
}
