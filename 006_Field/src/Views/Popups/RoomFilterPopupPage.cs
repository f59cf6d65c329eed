/*
 * Loads the rooms of a building into a filter popup where the user picks rooms. The constructor
 * hands the base popup an empty list and starts the async Update. Update awaits
 * Loader.CheckOrDownloadRoomProperties for the building, then queries rooms for one level or for
 * the whole building. It removes duplicate rooms, sorts them by display name and marks the rooms
 * that were already selected. A "Without room" entry goes first, and the finished list goes to
 * SetItemList.
 */
using System;
using System.Linq;
using Common.BimEngine;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.Views.Popups;
using Field.Caching;
using Field.Services;
using Field.Utilities;

namespace Field.Views.Popups
{
    public class RoomFilterPopupPage : FilterPopupPage<FilterRoomItem>
    {

        /// <summary>
        /// The item list starts empty and is filled later by Update once the rooms are loaded.
        /// </summary>
        public RoomFilterPopupPage(System.Collections.Generic.List<FilterRoomItem> selectedRooms, BIMProxy.ViewBuilding selectedBuilding, FilterSelectionType roomSelectionType, BIMProxy.ViewLevel selectedLevel, Action<FilterSelectionResult<FilterRoomItem>> callback, Action closed) : base(L.T("Select rooms"), new System.Collections.Generic.List<ListItem>(), new SelectItemPopupPage.Configuration { AllowToggleBetweenMultiSingleSelection = true, ShowClearButton = true, OrderBy = Common.ViewModels.SortType.Alphabetical }, callback, closed)
        {
            // Update is async void, so the constructor returns before any rooms are shown, and
            // Update handles its own exceptions.
            Update(selectedRooms, selectedBuilding, roomSelectionType, selectedLevel);
        }

        private async void Update(System.Collections.Generic.List<FilterRoomItem> selectedRooms, BIMProxy.ViewBuilding selectedBuilding, FilterSelectionType roomSelectionType, BIMProxy.ViewLevel selectedLevel)
        {
            // load rooms
            UpdateStatus(true);

            try
            {
                var roomPropertiesSucceeded = await Loader.CheckOrDownloadRoomProperties(selectedBuilding.BaseID, WS.Bim, true);
                // On failure the message depends on connectivity, and the method returns without
                // calling UpdateStatus(false), so the error status replaces the loading state.
                if (!roomPropertiesSucceeded)
                {
                    var message = DependencyServiceFactory.AppUtils.IsInternetAvailable() ? L.T("An error occurred") : L.T("No internet connection");
                    ShowErrorStatus(message);

                    return;
                }

                // The level query is used only when selectedLevel is non-null and has an
                // elevation; otherwise every room in the building is fetched.
                var luceneRooms = selectedLevel?.Elevation.HasValue == true ? Common.Utilities.RoomUtilities.GetAllLuceneRoomForLevel(selectedBuilding.BaseID, selectedLevel.Elevation.Value, true, true) : Common.Utilities.RoomUtilities.GetAllLuceneRoom(selectedBuilding.BaseID, true, true);

                // The entry is pre-checked only when the incoming selection type is
                // ShowAllWithout.
                var noneItem = new ListItem
                {
                    Name = L.T("Without room"),
                    MatchName = "select_none",
                    Checked = roomSelectionType == FilterSelectionType.ShowAllWithout,
                };

                // Null entries are skipped; if selectedRooms is null this stays null and no room
                // is checked.
                var selectedRoomsExternalIDs = selectedRooms?.Where(room => room != null).Select(room => room.Room.UniqueID).ToList();

                // If two results share a UniqueID, only the first one is kept, so each room shows
                // up once.
                var items = luceneRooms
                    .GroupBy(item => item.UniqueID) // Make sure only one item per UID
                    .Select(item => item.First()) // Make sure only one item per UID
                    .OrderBy(Common.Utilities.RoomUtilities.GetDisplayName)
                    .Select(item =>
                    {
                        return new ListItem
                        {
                            Name = Common.Utilities.RoomUtilities.GetDisplayName(item),
                            Checked = selectedRoomsExternalIDs?.Contains(item.UniqueID) == true,
                            Data = new FilterRoomItem { LevelIDs = selectedLevel?.ID.LYield() ?? new System.Collections.Generic.List<int>(), Room = item },
                        };
                    })
                    .ToList();

                // It is inserted after the sort so the ordering above cannot move it from the top.
                items.Insert(0, noneItem);

                SetItemList(items);

                UpdateStatus(false);
            }
            catch (Exception exc)
            {
                // Any exception in loading or building the list ends up here: a generic error
                // status is shown and the exception is reported.
                ShowErrorStatus();
                CrashReporting.ReportError(exc);
            }
        }

    }
}
