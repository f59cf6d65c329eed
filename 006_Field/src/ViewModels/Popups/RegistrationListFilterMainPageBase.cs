/*
 * A base filter page, generic over a registration filter type, that binds itself to its view model
 * and adds a back title and OK/Cancel buttons. It builds a location section and a reset section.
 * Each location entry binds to a name property for its text and a Show property for its
 * visibility. Clicking an entry opens a selection page seeded with the current choice, and its
 * callback writes the result back into the view model, storing the selection type before the
 * items. The reset button calls the subclass's Clear.
 */
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Utilities;
using Common.Views;
using Field.Models;
using Field.Utilities;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    public abstract class RegistrationListFilterMainPageBase<T> : TablePage where T : RegistrationFilterBase
    {
        /// <summary>
        /// Run by the reset button from GetClearSection; each subclass decides which fields it
        /// resets.
        /// </summary>
        protected abstract void Clear();

        public RegistrationListFilterMainViewModelBase<T> ViewModel { get; }
        public RegistrationListFilterMainPageBase(RegistrationListFilterMainViewModelBase<T> viewModel)
        {
            ViewModel = viewModel;
            BindingContext = viewModel;

            NavigationPage.SetBackButtonTitle(this, L.T("Back"));
            AddOKCancelButtons();
        }

        /// <summary>
        /// Each entry gets the view model and the names of the value and visibility properties it
        /// binds to, so the rows update and hide as those properties notify.
        /// </summary>
        protected FormSection GetLocationFilterSection()
        {
            return new FormSection
            {
                Title = L.T("Location"),
                Children = new List<FormEntry>()
                {
                    new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.BuildingName), nameof(ViewModel.ShowBuilding))
                    {
                        Label = FilterUtilities.GetLocationBuildingOrAreaLabel(),
                        Clicked = SelectBuilding
                    },
                    new NavigateFormEntry(ViewModel, nameof(ViewModel.LevelName), nameof(ViewModel.ShowLevel))
                    {
                        Label = L.T("Level"),
                        Clicked = SelectLevel
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.RoomNames), nameof(ViewModel.ShowRoom))
                    {
                        Label = L.T("Room"),
                        Clicked = SelectRoom
                    },
                    new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.ZoneNames), nameof(ViewModel.ShowZone))
                    {
                        Label = L.T("Zone"),
                        Clicked = SelectZone
                    }

                }
            };
        }

        public FormSection GetClearSection()
        {
            return new FormSection
            {
                Children = new List<FormEntry>()
                {
                    new ButtonFormEntry
                    {
                        Value = L.T("Reset filter"),
                        TextColor = Color.Red,
                        Clicked = Clear
                    }
                }
            };

        }

        #region Select Functions

        private void SelectBuilding()
        {
            FilterUtilities.ShowSelectBuildingPage(ViewModel.Building, ViewModel.BuildingSelectionType,
                (filterResultBuilding) =>
                {
                    ViewModel.BuildingSelectionType = filterResultBuilding.FilterSelectionType;
                    // Only one building is kept: the first selected item, or null when the page
                    // returns no list.
                    ViewModel.Building = (filterResultBuilding.SelectedItems != null) ? filterResultBuilding.SelectedItems.FirstOrDefault() : null;
                });
        }

        private void SelectLevel()
        {
            // The level page gets the building of the current selection, or null when none is
            // chosen.
            FilterUtilities.ShowSelectLevelPage(ViewModel.Level, 
                ViewModel.Building?.Building,
                ViewModel.LevelSelectionType,
                (filterResultLevel) =>
                {
                    ViewModel.LevelSelectionType = filterResultLevel.FilterSelectionType;
                    ViewModel.Level = (filterResultLevel.SelectedItems != null) ? filterResultLevel.SelectedItems.FirstOrDefault() : null;
                });
        }

        private void SelectRoom()
        {
           
            // Rooms are picked with the current building, level and selection type, and the whole
            // returned list is stored.
            FilterUtilities.ShowSelectRoomPage(
                ViewModel.Rooms,
                ViewModel.Building?.Building,
                ViewModel.RoomSelectionType,
                ViewModel.Level,
                (filterResultRoom) =>
                {
                    ViewModel.RoomSelectionType = filterResultRoom.FilterSelectionType;
                    ViewModel.Rooms = filterResultRoom.SelectedItems;
                });
           
        }

        private void SelectZone()
        {
            ZoneUtilities.ShowSelectZonePage(ViewModel.Zones,  
                ViewModel.ZoneSelectionType,
                (filterResultZones) =>
                {
                    ViewModel.ZoneSelectionType = filterResultZones.FilterSelectionType;
                    // All selected zones are kept, unlike building and level, which keep only the
                    // first item.
                    ViewModel.Zones = filterResultZones.SelectedItems;
                });
        }

        #endregion

    }
}
