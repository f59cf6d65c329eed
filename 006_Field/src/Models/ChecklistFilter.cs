using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using static Common.Utilities.L;

namespace Field.Models
{
    /// <summary>
    /// Filter for checklists / forms
    /// </summary>
    public class ChecklistFilter : RegistrationFilterBase, IItemFilter<ChecklistCompactItem>
    {
        /// <summary>
        /// Required text in registration's title
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// List of <see cref="ChecklistTypeIdentifier"/> to filter for. When null, the filter will not filter for <see cref="ChecklistTypeIdentifier"/>.
        /// </summary>
        public List<ChecklistTypeIdentifier> Identifiers { get; set; } = new List<ChecklistTypeIdentifier>();
       
        /// <summary>
        /// Whether to ignore <see cref="Identifiers"/> when determining whether or not an item matches the filter. 
        /// </summary>
        public bool IgnoreIdentifiers { get; set; } = false;
        /// <summary>
        /// Determine whether to include started <see cref="ChecklistRegistration"/>.
        /// </summary>
        public bool IncludeStarted { get; set; } = true;
        /// <summary>
        /// Determine whether to include completed <see cref="ChecklistRegistration"/>.
        /// </summary>
        public bool IncludeCompleted { get; set; } = true;
        /// <summary>
        /// Filter for checklists created by. When null, no filtering on creator will occur.
        /// </summary>
        public List<APP_AddressBookUser> CreatedBy { get; set; }
        /// <summary>
        /// Filter for checklists last modified by. When null, no filtering on last modified will occur.
        /// </summary>
        public List<APP_AddressBookUser> ModifiedBy { get; set; }
        /// <summary>
        /// Mode determines whether to include forms or lists.
        /// </summary>
        public RegistrationMode Mode { get; set; } = RegistrationMode.Form;


        /// <summary>
        /// Whether no <see cref="ChecklistTypeIdentifier"/>s are selected.
        /// </summary>
        public bool NoIdentifiers => !Identifiers.Any();
        /// <summary>
        /// The amount of users in <see cref="CreatedBy"/>.
        /// </summary>
        public int CreatedByCount => CreatedBy?.Count ?? 0;
        /// <summary>
        /// The amount of users in <see cref="ModifiedBy"/>.
        /// </summary>
        public int ModifiedByCount => ModifiedBy?.Count ?? 0;
        /// <summary>
        /// Comma separated list of all names in <see cref="CreatedBy"/>.
        /// </summary>
        public string CreatedByNames => CreatedBy.GetListLabel(c => c.Name);
        /// <summary>
        /// Comma separated list of all names in <see cref="ModifiedBy"/>.
        /// </summary>
        public string ModifiedByNames => ModifiedBy.GetListLabel(c => c.Name);

        /// <summary>
        /// Returns the <see cref="ChecklistTypeIdentifier"/> if only one is selected by <see cref="Identifiers"/>. Returns null if not one is selected. <para/>
        /// Setting this property is similar to `<see cref="Identifiers">Identifiers</see> = [value]`.
        ///</summary>
        public ChecklistTypeIdentifier TypeIdentifier
        {
            // Returns null for both zero and several selected identifiers, so null does not mean
            // "nothing selected".
            get => Identifiers.Count == 1 ? Identifiers.First() : null;
            set
            {
                // Always replaces the list rather than clearing it, so clones or callers holding
                // the old list are not affected.
                Identifiers = new List<ChecklistTypeIdentifier>();
                if (value != null) Identifiers.Add(value);
            }
        }
        
        #region Public methods
        /// <summary>
        /// Updates the <see cref="IncludeStarted"/> and <see cref="IncludeCompleted"/> properties according to the input status.
        /// </summary>
        /// <param name="status"></param>
        public void SetStatus(ChecklistStatusEnum status)
        {
            // Selecting one status turns the other off; any other status value excludes both.
            IncludeStarted = status == ChecklistStatusEnum.Started;
            IncludeCompleted = status == ChecklistStatusEnum.Completed;
        }

        /// <summary>
        /// Inspects this filter for input criterias. If none are found, no filtering will be done, and all checklists are included.
        /// </summary>
        /// <param name="excludeFolder">Used to support Folders. When excludeFolder is true, no filtering will be done (There is no filter for folders).</param>
        /// <returns></returns>
        public bool IsFiltering(bool excludeFolder = false)
        {
            if (excludeFolder) return false;
            // Only identifiers count as filter criteria here; zones, users, status and search text
            // do not.
            return Identifiers?.Count > 0;
        }

        /// <summary>
        /// Returns true IF <see cref="IgnoreIdentifiers"/> OR <paramref name="identifier"/> is contained in the list of selected identifiers <see cref="Identifiers"/>.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool Contains(ChecklistTypeIdentifier identifier)
        {
            // When Identifiers is null and IgnoreIdentifiers is false, the outcome depends on
            // ContainsIdentifier.
            return IgnoreIdentifiers || Identifiers.ContainsIdentifier(identifier);
        }

        public SortType GetSortOrder()
        {
            return SortType.DateDescending;
        }
        #endregion

        #region IFilter Implementation
        /// <summary>
        /// Lists are copied so the clone can be edited independently, while Building and Level are
        /// shared.
        /// </summary>
        public IItemFilter<ChecklistCompactItem> Clone()
        {
            return new ChecklistFilter
            {
                Identifiers = Identifiers?.ToList(),
                IgnoreIdentifiers = IgnoreIdentifiers,
                IncludeStarted = IncludeStarted,
                IncludeCompleted = IncludeCompleted,
                CreatedBy = CreatedBy?.ToList(),
                ModifiedBy = ModifiedBy?.ToList(),
                Mode = Mode,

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

                SearchText = SearchText,
            };
        }

        private bool HasSearchString(ChecklistCompactItem item)
        {
            // Empty or null search text matches every item; otherwise the words are looked for in
            // title and detail.
            return string.IsNullOrEmpty(SearchText) || CalbedexUtil.ContainsWords(SearchText, new[] { item.Title, item.Detail });
        }
        private bool HasStatusStarted(ChecklistCompactItem item)
        {
            return IncludeStarted && item.Status == ChecklistStatusEnum.Started;
        }
        private bool HasStatusCompleted(ChecklistCompactItem item)
        {
            return IncludeCompleted && item.Status == ChecklistStatusEnum.Completed;
        }
        private bool HasStatus(ChecklistCompactItem item)
        {
            // If both IncludeStarted and IncludeCompleted are false, no item passes.
            return HasStatusStarted(item) || HasStatusCompleted(item);
        }
        private bool HasType(ChecklistCompactItem item)
        {
            return Contains(item.GetIdentifier());
        }
        private bool HasCreatedBy(ChecklistCompactItem item)
        {
            // A null user list matches all; an empty list matches none.
            return CreatedBy == null || CreatedBy.Any(user => user.SiteUserID == item.CreatedBySiteUserID);
        }
        private bool HasModifiedBy(ChecklistCompactItem item)
        {
            return ModifiedBy == null || ModifiedBy.Any(user => user.SiteUserID == item.ModifiedBySiteUserID);
        }

        public bool IncludeItem(ChecklistCompactItem item)
        {
            // All criteria must hold; the location checks also fall back on the planned zone name
            // when given.
            return HasStatus(item) && HasSearchString(item) && HasType(item) && HasCreatedBy(item) && HasModifiedBy(item) &&
                   HasZone(item.Location, item.PlannedZoneName) && HasBuilding(item.Location, item.PlannedZoneName) &&
                   HasLevel(item.Location, item.PlannedZoneName) && HasRoom(item.Location, item.PlannedZoneName) &&
                   HasElementUniqueID(item.Location) && HasRoomExternalID(item.Location);
        }

        /// <summary>
        /// Actions are matched on type identifier only.
        /// </summary>
        public bool IncludeItem(ChecklistAction action)
        {
            return Contains(action.GetIdentifier());
        }

        public string GetPrettyDescription()
        {
            // Past three selected values the text collapses to one localized word, to keep the
            // label short.
            var count = BuildingCount + ZoneCount + LevelCount + RoomCount + ModifiedByCount + CreatedByCount;
            if (count == 0) return "";
            if (count > 3) return T("filtered");

            var sep = ", ";
            var createdBy = ", ".Join(CreatedBy?.Select(x => x.Name));
            var filledBy = sep.Join(ModifiedBy?.Select(x => x.Name));

            var buildingName = BuildingCount != 0 ? BuildingName : "";
            var levelName = LevelCount != 0 ? LevelName : "";
            var zoneName = ZoneCount != 0 ? ZoneNames : "";
            var roomName = RoomCount != 0 ? RoomNames : "";
            // Empty parts are passed to Join as well, so separators around them depend on how that
            // Join treats empty strings.
            return sep.Join(buildingName, levelName, zoneName, roomName, createdBy, filledBy);
        }
        #endregion
    }
}
