/*
 * Shows one control plan, optionally narrowed to a zone and building, a room or an element, plus a
 * filtered list of item IDs. Each constructor builds a ControlPlanViewModel from its arguments and
 * sets it on the page before InitializeComponent, then wires the search bar in code. Each change
 * in the search text runs a search on the ControlPlan control. Choosing an item opens its
 * registration list with the same lock context.
 */
using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Enums;
using Common.Extensions;
using Common.Models;
using Common.Storage;
using Common.Utilities;
using Common.ViewModels;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlPlanPage : ExtendedContentPage
    {
        /// <summary>
        /// Kept so the event handlers and ToString can read the lock context captured at
        /// construction.
        /// </summary>
        private ControlPlanViewModel ViewModel;

        public ControlPlanPage(int controlPlanID)
        {
            this.ViewModel = new ControlPlanViewModel(controlPlanID);

            this.SetViewModel(this.ViewModel);

            this.InitializeComponent();

            // Add customized bindings that are not possible in xaml
            this.SetupUI();
        }

        /// <summary>
        /// Constructor used when locked on a building
        /// </summary>
        public ControlPlanPage(int controlPlanID, string zone, int? lockedBuildingBaseID, List<int> filteredItemIDs, bool zoneOnMap)
        {
            // The overloads differ only in parameter types and order, so swapping string, int? or
            // List<int> arguments selects a different locking mode.
            this.ViewModel = new ControlPlanViewModel(controlPlanID, zone, lockedBuildingBaseID, filteredItemIDs, zoneOnMap);

            this.SetViewModel(this.ViewModel);

            this.InitializeComponent();

            // Add customized bindings that are not possible in xaml
            this.SetupUI();
        }

        /// <summary>
        /// Constructor used when locked on a room
        /// </summary>
        public ControlPlanPage(int controlPlanID, int? lockedBuildingBaseID, string roomExternalID, List<int> filteredItemIDs)
        {
            this.ViewModel = new ControlPlanViewModel(controlPlanID, lockedBuildingBaseID, roomExternalID, filteredItemIDs);

            this.SetViewModel(this.ViewModel);

            this.InitializeComponent();

            // Add customized bindings that are not possible in xaml
            this.SetupUI();
        }

        /// <summary>
        /// Constructor used when locked on an element
        /// </summary>
        public ControlPlanPage(int controlPlanID, string elementUniqueID, List<int> filteredItemIDs, int? lockedBuildingBaseID)
        {
            this.ViewModel = new ControlPlanViewModel(controlPlanID, elementUniqueID, filteredItemIDs, lockedBuildingBaseID);

            this.SetViewModel(this.ViewModel);

            this.InitializeComponent();

            // Add customized bindings that are not possible in xaml
            this.SetupUI();
        }

        #region "Init"

        /// <summary>
        /// Runs after InitializeComponent, because SearchBarView is a XAML-named element and is
        /// only assigned once the markup has loaded.
        /// </summary>
        private void SetupUI()
        {
            this.SearchBarView.Placeholder = L.T("Search");
            this.SearchBarView.TextChanged += SearchTextChanged;
            this.SearchBarView.SearchButtonPressed += SearchButtonPressed;
        }

        #endregion

        #region "Events"

        private void ControlPlan_OnItemSelected(object sender, APP_ControlPlanItem item)
        {
            // Passes every lock value, not just one, so the next page keeps whichever zone,
            // building, element or room narrowing this page was opened with.
            this.Navigation.PushAsyncFixed(new ControlPlanRegistrationListPage(item.ID, this.ViewModel.LockedZoneName, this.ViewModel.LockedBuildingBaseID, this.ViewModel.ElementUniqueID, this.ViewModel.RoomExternalID, this.ViewModel.ZoneOnMap), true);
        }

        /// <summary>
        /// Each text change starts its own awaited search with the full current text.
        /// </summary>
        private async void SearchTextChanged(object sender, TextChangedEventArgs args)
        {
            await this.ControlPlan.PerformSearch(args.NewTextValue);
        }

        /// <summary>
        /// Only removes focus; results already follow each text change, so pressing search runs
        /// nothing.
        /// </summary>
        private void SearchButtonPressed(object sender, EventArgs e)
        {
            (sender as SearchBar)?.Unfocus();
        }

        #endregion

        #region "Misc"

        public override string ToString()
        {
            // With no plan loaded, the null-conditionals give empty values, producing "... Name=
            // WorkPackage=".
            return base.ToString() + " Name=" + this.ViewModel.ControlPlan?.Name + " WorkPackage=" + this.ViewModel.ControlPlan?.WorkPackageName;
        }

        #endregion

        #region "Memory Management"

        protected override void DisposePage()
        {
            // The null-conditionals let disposal run even if these controls were never created.
            this.StatusBar?.Dispose();
            this.ControlPlan?.Dispose();
        }

        #endregion
    }
}
