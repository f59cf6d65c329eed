/*
 * Builds and shows filter popups for picking locations, levels, users, rooms, registration types
 * and statuses, and turns the picks into a FilterSelectionResult for the caller. Each Show method
 * builds ListItems from ProjectCache or from fixed enum values and checks the ones already
 * selected. It wraps them in a FilterPopupPage that holds the caller's callback and closed
 * actions, attaches the two shared generic handlers, and pushes the page. On selection,
 * FilterPopupPage_ItemsSelected maps the chosen items to a selection mode, calls the callback and
 * pops the page; FilterPopupPage_Popped then runs Closed and detaches both handlers. The class
 * also picks a location label from the project's construction type and renders a
 * RegistrationManager's filters as text.
 */
using Common.Controls;
using Common.Extensions;
using Common.Localization;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.CommandBar;
using Common.Views.Popups;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities.ExtensionMethods;
using Field.Views.Popups;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.Utilities {
    internal static class FilterUtilities {
        /// <summary>
        /// MatchName value that marks the "Without ..." entry; FilterPopupPage_ItemsSelected treats
        /// a selection as ShowAllWithout only when this entry is the first selected item.
        /// </summary>
        public const string SELECT_NONE = "select_none";

        /// <summary>
        /// Builds the location picker from the cached BIM buildings, split into building-type and
        /// infrastructure-type lists. The layout depends on which lists have entries: with neither,
        /// an empty page shows an error and gets no callback; with both, four groups are shown;
        /// with one, a flat list gets the "without" entry first and the map entry last. A building
        /// is checked by BaseID, the map by IsMap, and "without" when the selection type is
        /// ShowAllWithout.
        /// </summary>
        public static void ShowSelectBuildingPage(FilterBuildingItem selectedBuilding, FilterSelectionType buildingSelectionType,
            Action<FilterSelectionResult<FilterBuildingItem>> callback, Action closed = null) {
            // A null Buildings collection becomes an empty list, which leads to the "No buildings"
            // branch below.
            var buildings = ProjectCache.Instance.Bim.Buildings?.Select(x => x.Building).ToList() ?? new List<BIMProxy.ViewBuilding>();

            // A building that matches neither construction type appears in neither list and is not
            // offered.
            var buildingItems = buildings.Where(b => b.IsConstructionTypeBuilding()).Select(building => ToListItem(building, selectedBuilding?.Building)).ToList();
            var infraItems = buildings.Where(b => b.IsConstructionTypeInfrastructure()).Select(building => ToListItem(building, selectedBuilding?.Building)).ToList();

            // Single/multi toggling is off here, unlike the type and status pickers.
            var popupConfiguration = new SelectItemPopupPage.Configuration() { AllowToggleBetweenMultiSingleSelection = false, ShowClearButton = true, OrderBy = SortType.PositionIndex };


            FilterPopupPage<FilterBuildingItem> page;
            var selectNoneBuildingItem = new ListItem() { Name = L.T("Without building"), MatchName = SELECT_NONE, Checked = buildingSelectionType == FilterSelectionType.ShowAllWithout };
            var mapItemInfo = FilterBuildingItem.Map;
            // The map entry's Data is a FilterBuildingItem with IsMap set and no Building, so
            // callback code must check IsMap before reading Building.
            var mapItem = new ListItem { Name = mapItemInfo.Name, Checked = selectedBuilding?.IsMap ?? false, Data = mapItemInfo, Image = "MapSelected.png" };

            if (!buildingItems.Any() && !infraItems.Any()) {      // no buildings
                // With a null callback, a selection on this page produces no result; only Closed
                // still runs when the page is popped.
                page = new FilterPopupPage<FilterBuildingItem>(L.T("Buildings"), new List<ListItem>(),
                popupConfiguration, null, null);
                page.ShowErrorStatus(L.T("No buildings"));
            }
            else if (buildingItems.Any() && infraItems.Any()) {    // both buildings and structures
                var buildingGroup = new ViewModelSearchable<ListItem>.ItemGroup(buildingItems) { Name = L.T("Buildings") };
                var areaGroup = new ViewModelSearchable<ListItem>.ItemGroup(infraItems) { Name = L.T("Areas") };
                var withoutGroup = new ViewModelSearchable<ListItem>.ItemGroup { selectNoneBuildingItem };
                var mapGroup = new ViewModelSearchable<ListItem>.ItemGroup { mapItem };

                // This list order sets the display order: the "without" entry first, then
                // buildings, then areas, then the map.
                var groups = new List<ViewModelSearchable<ListItem>.ItemGroup> { withoutGroup, buildingGroup, areaGroup, mapGroup };
                page = new FilterPopupPage<FilterBuildingItem>(L.T("Locations"),
                    groups, popupConfiguration, callback);
            }
            else {                                                    // either buildings or structures (infra) 
                // items is the same list object as buildingItems or infraItems, so the Insert and
                // Add below change that list.
                var items = buildingItems.Any() ? buildingItems : infraItems;
                var title = buildingItems.Any() ? L.T("Buildings") : L.T("Areas");

                items.Insert(0, selectNoneBuildingItem);
                items.Add(mapItem);

                page = new FilterPopupPage<FilterBuildingItem>(title, items,
                    popupConfiguration, callback);
            }
            // Closed is set here because none of the constructor calls above receive it.
            page.Closed = closed;
            page.ItemsSelected += FilterPopupPage_ItemsSelected<FilterBuildingItem>;
            page.Popped += FilterPopupPage_Popped<FilterBuildingItem>;

            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(page, true);
        }

        /// <summary>
        /// Checks the item when its BaseID equals the selected building's; with no selected
        /// building the comparison is false. Data wraps the building in a FilterBuildingItem so it
        /// matches the map entry's type.
        /// </summary>
        private static ListItem ToListItem(BIMProxy.ViewBuilding building, BIMProxy.ViewBuilding selectedBuilding) {
            var byDefault = new ListItem {
                Name = building.Name,
                Checked = selectedBuilding?.BaseID == building.BaseID,
                Data = FilterBuildingItem.From(building),
                Image = building.GetIcon(),
                ImageTintColor = building.GetIconTint()
            };
            return byDefault;
        }

        /// <summary>
        /// Lists the levels of selectedBuilding, found by its BaseID, so selectedBuilding must not
        /// be null. A level is checked by ExternalID, and the "Without level" entry is checked when
        /// the selection type is ShowAllWithout.
        /// </summary>
        public static void ShowSelectLevelPage(BIMProxy.ViewLevel selectedLevel, BIMProxy.ViewBuilding selectedBuilding,
            FilterSelectionType levelSelectionType, Action<FilterSelectionResult<BIMProxy.ViewLevel>> callback, Action closed = null) {
            var buildingData = ProjectCache.Instance.Bim.GetBuildingData(selectedBuilding.BaseID);

            var selectNoneBuildingItem = new ListItem() { Name = L.T("Without level"), MatchName = SELECT_NONE, Checked = levelSelectionType == FilterSelectionType.ShowAllWithout };
            var items = buildingData?.Levels.Select(level => {
                var byDefault = new ListItem {
                    Name = level.Name,
                    Checked = selectedLevel?.ExternalID == level.ExternalID,
                    Data = level
                };
                return byDefault;
            }).ToList();

            // If GetBuildingData returns null, items is null at this point and nothing is
            // inserted, so the "No levels" check below reports it.
            items?.Insert(0, selectNoneBuildingItem);

            var popupConfiguration = new SelectItemPopupPage.Configuration() { AllowToggleBetweenMultiSingleSelection = false, ShowClearButton = true, OrderBy = SortType.PositionIndex };
            // Unlike the building picker, closed goes straight to the constructor.
            var page = new FilterPopupPage<BIMProxy.ViewLevel>(L.T("Levels"), items, popupConfiguration, callback, closed);

            // Once the building's data is found the "without" entry is always present, so a
            // building with zero levels shows only "Without level" and no error.
            if (!(items?.Any() ?? false)) {      // no levels
                page.ShowErrorStatus(L.T("No levels"));
            }

            page.ItemsSelected += FilterPopupPage_ItemsSelected<BIMProxy.ViewLevel>;
            page.Popped += FilterPopupPage_Popped<BIMProxy.ViewLevel>;

            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(page, true);
        }

        /// <summary>
        /// Lists the project's address book users, searchable by email, with the company as detail
        /// text. A user is checked when selectedUsers contains it, using APP_AddressBookUser's
        /// equality. ID carries SiteUserID so responsibleIDs can filter on it.
        /// </summary>
        public static void ShowSelectUserPage(string pageTitle, List<APP_AddressBookUser> selectedUsers, Action<FilterSelectionResult<APP_AddressBookUser>> callback, Action closed = null,
            IEnumerable<int> responsibleIDs = null) {
            var users = ProjectCache.Instance.ProjectConfiguration.AddressBookUsers;

            var items = users?.Select(user => {
                var byDefault = new ListItem {
                    Name = user.Name,
                    VerticalDetail = user.Company,
                    Data = user,
                    Checked = selectedUsers?.Contains(user) ?? false,
                    SearchString = user.Email,
                    ID = user.SiteUserID
                };
                return byDefault;
            }).ToList();

            // A null responsibleIDs means no restriction; an empty one removes every user and
            // leads to the "No persons" error.
            if (responsibleIDs != null) {
                items = items?.Where(user => responsibleIDs.Contains(user.ID)).ToList();
            }

            // Uses the shared PopupConfiguration, which allows toggling and sets no OrderBy.
            var page = new FilterPopupPage<APP_AddressBookUser>(pageTitle, items, PopupConfiguration, callback, closed);

            if (!(items?.Any() ?? false)) {      // no users
                page.ShowErrorStatus(L.T("No persons"));
            }

            page.ItemsSelected += FilterPopupPage_ItemsSelected<APP_AddressBookUser>;
            page.Popped += FilterPopupPage_Popped<APP_AddressBookUser>;
            CalbedexUtil.GetCurrentPage().Navigation.PushPopupAsyncFixed(page, true);
        }

        /// <summary>
        /// RoomFilterPopupPage builds its own items from the arguments; this method only attaches
        /// the handlers and pushes the page through PopupNavigation.
        /// </summary>
        public static void ShowSelectRoomPage(List<FilterRoomItem> selectedRooms, BIMProxy.ViewBuilding selectedBuilding, FilterSelectionType roomSelectionType, BIMProxy.ViewLevel selectedLevel,
            Action<FilterSelectionResult<FilterRoomItem>> callback, Action closed = null) {
            var page = new RoomFilterPopupPage(selectedRooms, selectedBuilding, roomSelectionType, selectedLevel, callback, closed);

            page.ItemsSelected += FilterPopupPage_ItemsSelected<FilterRoomItem>;
            page.Popped += FilterPopupPage_Popped<FilterRoomItem>;

            PopupNavigation.Instance.PushAsyncFixed(page, true);
        }

        /// <summary>
        /// Offers Registration and Checklist, plus Task when showTaskType is true, each checked if
        /// selectedTypes contains its enum value.
        /// </summary>
        public static void ShowSelectRegistrationTypePage(List<ControlPlanRegistrationTypeEnum> selectedTypes, Action<FilterSelectionResult<ControlPlanRegistrationTypeEnum>> callback, Action closed = null, bool showTaskType = true) {
            var items = new List<ListItem>() {
                new ListItem() { Name = L.T("Registration"), Data = ControlPlanRegistrationTypeEnum.Simple, Checked = selectedTypes?.Contains(ControlPlanRegistrationTypeEnum.Simple) ?? false },
                new ListItem() { Name = L.T("Checklist"), Data = ControlPlanRegistrationTypeEnum.Checklist, Checked = selectedTypes?.Contains(ControlPlanRegistrationTypeEnum.Checklist) ?? false },
            };
            if (showTaskType) {
                items.Add(new ListItem() { Name = L.T("Task"), Data = ControlPlanRegistrationTypeEnum.Task, Checked = selectedTypes?.Contains(ControlPlanRegistrationTypeEnum.Task) ?? false });
            }

            var popupConfiguration = new SelectItemPopupPage.Configuration() { AllowToggleBetweenMultiSingleSelection = true, ShowClearButton = true, OrderBy = SortType.PositionIndex };

            var page = new FilterPopupPage<ControlPlanRegistrationTypeEnum>(L.T("Type"), items, popupConfiguration, callback, closed);

            page.ItemsSelected += FilterPopupPage_ItemsSelected<ControlPlanRegistrationTypeEnum>;
            page.Popped += FilterPopupPage_Popped<ControlPlanRegistrationTypeEnum>;
            PopupNavigation.Instance.PushAsyncFixed(page, true);
        }

        /// <summary>
        /// Status entries follow the order returned by GetDefaultCombinedCheckStatusFilter for the
        /// plan type, each with a dot icon tinted by IconColor.
        /// </summary>
        public static void ShowSelectRegistrationStatusPage(ControlPlanTypeEnum planType,List<CombinedCheckStatusEnum> selectedStatus, Action<FilterSelectionResult<CombinedCheckStatusEnum>> callback, Action closed = null) {
            var items = new List<ListItem>();

            foreach (var status in RegistrationUtilities.GetDefaultCombinedCheckStatusFilter(planType)) {
                items.Add(new ListItem() { Name = RegistrationUtilities.CombinedCheckStatusToString(status), Image = "RegistrationDot.png", ImageTintColor = RegistrationUtilities.IconColor(status), Data = status, Checked = selectedStatus?.Contains(status) ?? false });
            }

            var popupConfiguration = new SelectItemPopupPage.Configuration() { AllowToggleBetweenMultiSingleSelection = true, ShowClearButton = true, OrderBy = SortType.PositionIndex };

            var page = new FilterPopupPage<CombinedCheckStatusEnum>(L.T("Status"), items, popupConfiguration, callback, closed);

            page.ItemsSelected += FilterPopupPage_ItemsSelected<CombinedCheckStatusEnum>;
            page.Popped += FilterPopupPage_Popped<CombinedCheckStatusEnum>;
            PopupNavigation.Instance.PushAsyncFixed(page, true);
        }


        /// <summary>
        /// Turns the selected items into a result: null or empty gives ShowAll with no
        /// SelectedItems; a first item matching SELECT_NONE gives ShowAllWithout, with
        /// SelectedItems only when more than one item is chosen; anything else keeps the default
        /// ShowSelectedItems with every item's Data cast to T. Example: picking "Without building"
        /// plus two buildings gives ShowAllWithout with three entries, and the first entry comes
        /// from the "without" item, which has no Data assigned.
        /// </summary>
        public static void FilterPopupPage_ItemsSelected<T>(object sender, List<ListItem> items) {
            // The handler must only be attached to a FilterPopupPage of the same T, or this cast
            // throws.
            FilterPopupPage<T> page = (FilterPopupPage<T>)sender;

            FilterSelectionResult<T> result = new FilterSelectionResult<T>();

            if (items == null || !items.Any()) {
                result.FilterSelectionType = FilterSelectionType.ShowAll;
            }
            else if (items.FirstOrDefault()?.MatchName == SELECT_NONE) {
                result.FilterSelectionType = FilterSelectionType.ShowAllWithout;
                if (items.Count > 1)
                    result.SelectedItems = items.Select(i => (T)i?.Data).ToList();
            }
            else {
                result.SelectedItems = items.Select(i => (T)i?.Data).ToList();
            }

            // The callback runs before the page is popped; Closed runs later from
            // FilterPopupPage_Popped.
            page.Callback?.Invoke(result);

            page.Navigation.PopPopupAsyncFixed(true);
        }

        /// <summary>
        /// Runs Closed whether or not anything was selected, then removes the two handlers the Show
        /// methods attached.
        /// </summary>
        public static void FilterPopupPage_Popped<T>(object sender, EventArgs e) {
            FilterPopupPage<T> page = (FilterPopupPage<T>)sender;
            page.Closed?.Invoke();
            page.ItemsSelected -= FilterPopupPage_ItemsSelected<T>;
            page.Popped -= FilterPopupPage_Popped<T>;
        }

        /// <summary>
        /// Picks the label for the project's construction type; any other value throws.
        /// </summary>
        public static string GetLocationBuildingOrAreaLabel() {
            switch (ProjectCache.Instance.Bim.ConstructionType) {
                case ProjectConstructionType.OnlyBuildings:
                    return L.T("Building");
                case ProjectConstructionType.OnlyInfrastructure:
                    return L.T("Area");
                case ProjectConstructionType.Both:
                    return L.T("Location");
                default:
                    throw new ArgumentOutOfRangeException($"'{ProjectCache.Instance.Bim.ConstructionType}' is not supported as {nameof(ProjectCache.Instance.Bim.ConstructionType)}");
            }
        }

        /// <summary>
        /// Each access returns a new configuration, so a caller that changes it does not affect
        /// other pages.
        /// </summary>
        public static SelectItemPopupPage.Configuration PopupConfiguration => new SelectItemPopupPage.Configuration() { AllowToggleBetweenMultiSingleSelection = true, ShowClearButton = true };


        /// <summary>
        /// Builds one text block per non-null filter, in the order Task, Checklist, control plan
        /// registration, Capture; a null manager gives "". The first three blocks end in a newline
        /// plus indent so the next block starts on its own line. Name fields print only when their
        /// collection is not null, but the text shows the related name property.
        /// </summary>
        public static string ToFilterText(this RegistrationManager registrationManager) {
            if (registrationManager == null) return "";

            string s = "";

            if (registrationManager.TaskFilter != null) {
                TaskFilter t = registrationManager.TaskFilter;
                // Empty strings stand for unset fields. Their effect on the joined text depends on
                // CalbedexUtil.Join.
                s += $"TaskFilter: " + CalbedexUtil.Join(" | ", new string[] {
                    t.WorkPackages == null ? "" : $"WorkPackageName=" + t.WorkPackageName,
                    t.Workflows == null ? "" : $"WorkflowName=" + t.WorkflowName,
                    t.Templates == null ? "" : $"TypeName=" + t.TypeName,
                    t.Responsible == null ? "" : $"ResponsibleName=" + t.ResponsibleName,
                    t.Zones == null ? "" : $"ZoneName=" + t.ZoneNames,
                    $"TaskStatus=" + CalbedexUtil.Join(",", t.Filters?.Select(x => x.ToString())),
                    $"ShowDrafts={t.ShowDrafts}"
                }) + "\n    ";
            }
            if (registrationManager.ChecklistFilter != null) {
                ChecklistFilter ck = registrationManager.ChecklistFilter;
                // TypeIDs always appear, with each identifier written through ToStringIdentifier.
                s += $"ChecklistFilter: " + CalbedexUtil.Join(" | ", new string[] {
                    $"TypeIDs=" + CalbedexUtil.Join(",", ck.Identifiers?.Select(x => x.ToStringIdentifier())),
                    ck.CreatedBy == null ? "" : $"CreatedByNames=" + ck.CreatedByNames,
                    ck.ModifiedBy == null ? "" : $"ModifiedByNames=" + ck.ModifiedByNames,
                    ck.Zones == null ? "" : $"ZoneName=" + ck.ZoneNames,
                }) + "\n    ";
            }
            if (registrationManager.ControlPlanRegistrationFilter != null) {
                ControlPlanRegistrationFilter c = registrationManager.ControlPlanRegistrationFilter;
                // PlanType and PlanID always appear, even when ItemIDs or Zones are null.
                s += $"ControlPlanRegistrationFilter: " + CalbedexUtil.Join(" | ", new string[] {
                    $"PlanType={c.PlanType}",
                    $"PlanID={c.PlanID}",
                    $"ItemIDs=" + CalbedexUtil.Join(",", c.ItemIDs?.Select(x => x.ToString())),
                    c.Zones == null ? "" : $"ZoneName=" + c.ZoneNames
                }) + "\n    ";
            }
            if (registrationManager.CaptureFilter != null) {
                CaptureFilter f = registrationManager.CaptureFilter;
                // The capture block adds its own " | " before the zone part and has no trailing
                // newline.
                s += $"CaptureFilter: " + CalbedexUtil.Join($"CaptureType=" + CalbedexUtil.Join(",", f.CapturePhotoTypes.Select(x => x.ToString())),
                f.Zones == null ? "" : $" | ZoneName=" + f.ZoneNames);
            }
            return s;
        }
    }
}
