/*
 * Exposes a ChecklistFilter to a filter popup; the base class handles the location fields. This
 * class adds created-by and modified-by user lists that write straight into the same filter
 * object. Setting either list raises a change for its matching names property, so the bound label
 * text is recomputed.
 */
using Field.Models;
using Field.Utilities;
using Common.Extensions;
using Field.Service;
using Xamarin.Forms;
using System.Collections.Generic;

namespace Field.ViewModels.Popups
{
    class ChecklistFilterMainViewModel : RegistrationListFilterMainViewModelBase<ChecklistFilter>
    {
        public ChecklistFilter Filter { get; }

        /// <summary>
        /// Notifies CreatedByNames rather than CreatedBy, because the label shown to the user is
        /// derived from this list.
        /// </summary>
        public List<APP_AddressBookUser> CreatedBy { get => Filter.CreatedBy; set { Filter.CreatedBy = value; OnPropertyChanged("CreatedByNames"); } }

        public List<APP_AddressBookUser> ModifiedBy { get => Filter.ModifiedBy; set { Filter.ModifiedBy = value; OnPropertyChanged("ModifiedByNames"); } }

        /// <summary>
        /// Filter?. passes null on to GetDefaultValueFormattedString when there is no filter.
        /// </summary>
        public FormattedString CreatedByNames => Common.Utilities.CalbedexUtil.GetDefaultValueFormattedString(Filter?.CreatedByNames);

        public FormattedString ModifiedByNames => Common.Utilities.CalbedexUtil.GetDefaultValueFormattedString(Filter?.ModifiedByNames);

        public ChecklistFilterMainViewModel(ChecklistFilter filter, bool isZoneLocked, bool isBuildingLocked) : base(filter, isZoneLocked, isBuildingLocked)
        {
            Filter = filter;
        }

        /// <summary>
        /// Building reset is nested inside the zone check, so a locked zone keeps zone, room and
        /// building. With the zone unlocked and the building locked, zones and rooms reset but the
        /// building stays; level and both user lists reset in every case.
        /// </summary>
        public void Clear()
        {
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
            ModifiedBy = null;
            CreatedBy = null;
        }

    }
}
