/*
 * Runs the drawing page's lifecycle and back navigation. On appearing, it resumes the renderers
 * and handles any pending model refresh or update popup. It restores the cached selection only
 * once, dropping it for sold-unit users whose zone areas don't contain its level, and then
 * revalidates the current selection. On disappearing, it stops location monitoring and pauses
 * rendering. Back presses go first to the topmost bottom sheet, then to stacked drawing
 * selections, and only then to normal navigation, while DisposePage detaches every view-model,
 * loader and FreeViewerHandler handler and disposes the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BIM;
using BIM.Commands;
using BIM.WPF.Commands;
using Common.BimEngine;
using Common.Communication;
using Common.Controls;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Utilities;
using RalsaRo.Geometry2D;
using Field.Caching;
using Field.Chat;
using Field.Chat.Threads;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.ViewModels.Reporting;
using FFImageLoading;
using FFImageLoading.Transformations;
using Syncfusion.SfPdfViewer.XForms;
using TileEngine;
using TileEngine.TileProvider;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Field.Utilities.ExtensionMethods.BimExtensions;
using Common.Extensions;
using Field.Communication;

namespace Field.Views
{
    public partial class DrawingPage 
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The check runs on every appearance, not only on the first load.
            if (VulkanUtilities.IsDeprecatedDevice(UserCache.Instance.ProjectItemCache.CurrentProject.UnsupportedVulkanHardwareList))
            {
                ShowDeviceDeprecationInducedByVulkan();
            }

            // Paired with SetOpenGLVisibility(false) in OnDisappearing; it has no effect off
            // Android.
            SetOpenGLVisibility(true);

            TileView?.ResumeVulkanRendering();
            
            // A building update made in another view takes precedence: when both flags are set,
            // only Refresh3DViewer runs, and the popup is dropped because both flags are cleared
            // below.
            if (HasUpdatedBuildingInAnotherView)
            {
                Refresh3DViewer();
            }
            else if (HasPendingUpdatePopup)
            {
                ShowUpdateModelPopup();
            }

            // Both flags are cleared whichever branch ran, so each pending action is handled at
            // most once.
            HasPendingUpdatePopup = false;
            HasUpdatedBuildingInAnotherView = false;
            
            // Update back button (in case the user got to this via PushModalAsync)
            BreadcrumbUtilities.UpdateBreadcrumb();

            // Load the last view if we just opened the app
            if (ViewModel.Selection == null && _loadCachedSelection)
            {
                // This block runs only on the first appearance, because _loadCachedSelection is
                // set to false further down.
                var selection = ProjectCache.Instance.Settings.GetSelection();

                // Check whether flat user can actually access the selected drawing
                if (UserData.SoldUnitID > 0)
                {
                    // A cached selection without a level ID is kept; only one tied to a level
                    // outside the user's zone areas is discarded.
                    if (!string.IsNullOrEmpty(selection?.LevelExternalID))
                    {
                        // A null result falls back to an empty list, so a user with no zone areas
                        // loses any level-bound selection. Example: zone levels A and B with
                        // cached level C sets selection to null.
                        var soldUnitZoneAreas = ProjectCache.Instance.ProjectConfiguration.GetSoldUnitZoneAreas()?.Select(z => z.LevelExternalID)?.ToList() ?? new List<string>();

                        // Check if external ID is in any zone area
                        if (!soldUnitZoneAreas.Any(id => id.Equals(selection.LevelExternalID)))
                        {
                            // If not, just skip the cached selection ... just show the main drawing later
                            selection = null;
                        }
                    }
                }

                // Assigned even when it became null above.
                ViewModel.Selection = selection;
            }

            // Captured before Update() so the check below can tell whether the update lost the
            // building.
            bool hadBimSelection = ViewModel.Selection?.Building != null;

            ViewModel.Selection?.Update();

            // Scale the drawings which don't use the Scale from the PDF
            ViewModel.UpdateDrawingScaleForOldPDFs();

            // Deselect selection if current drawing can't load
            if (hadBimSelection && ViewModel.Selection?.Building == null && ViewModel.Selection?.LocationType != LocationType.Room && ViewModel.Selection?.LocationType != LocationType.Zone)
            {
                // Update state
                ViewModel.Selection = null;
                // Room and zone selections can live without a building and are kept; any other
                // selection that had a building and now has none is cleared and reported.
                CrashReporting.ReportError("ViewModel.Selection is set to null because building has been updated.");
            }

            if (!ViewModel.HasRequestedPermission)
            {
                // Monitoring is turned on here only while HasRequestedPermission is false, whereas
                // OnDisappearing turns it off in every case.
                ViewModel.SetLocationMonitoring(true);
            }

            CheckForLatestData();
            // Later appearances keep whatever the user selected instead of reloading the cached
            // selection.
            _loadCachedSelection = false;

            // Refresh Registrations after taking a picture.
            if (ViewModel.IsComingBackFromReportPage)
            {
                // The flag is reset before Poke so the registration refresh happens once per
                // return from the report page.
                ViewModel.IsComingBackFromReportPage = false;
                ViewModel.RegistrationManager.Poke(false, true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Disable our own location service to decrease battery usage
            ViewModel.SetLocationMonitoring(false);

            // Reverses the renderer steps of OnAppearing while another page covers this one.
            SetOpenGLVisibility(false);

            TileView?.PauseVulkanRendering();
        }

        public override string ToString()
        {
            // Builds a diagnostic summary with one entry per line, indented by four spaces and
            // ending with the registration filter text.
            bool hasCallout3D = Callout3D != null;
            // The 2D sheet counts as showing only while the layout contains it, not merely while
            // the field is set.
            bool hasBottomSheet2D = DrawingBottomSheetLayout.Contains(BottomSheet2D);

            string filterText = ViewModel.RegistrationManager.ToFilterText();

            return CalbedexUtil.Join("\n    ",
                                  base.ToString() ?? "",
                                  $"DrawingExternalID={ViewModel.Selection?.DrawingExternalID}",
                                  $"Location={ViewModel?.Selection?.ToLocationText(" ► ")}",
                                  $"ShowingSecondaryView={ViewModel.ShowingSecondaryView}",
                                  $"ShowingBottomSheet2D={hasBottomSheet2D}",
                                  $"ShowingCallout3D={hasCallout3D}",
                                  $"CurrentRegistrationMode={ViewModel.RegistrationMode}",
                                  $"TileView.IsUsingDC2={IsUsingDC2}",
                                  $"TileView.IsUsingVulkan={IsUsingVulkan}",
                                  filterText);
        }

        protected override bool OnBackButtonPressed()
        {
            // Order matters: an open bottom sheet is closed first, then a stacked drawing
            // selection is popped, and only when neither applies does the base handler leave the
            // page. Returning true tells Xamarin.Forms the press was handled.
            if (DrawingBottomSheetLayout.PopTopmostBottomSheet())
            {
                return true;
            }

            if (PopDrawingsInNavigationStack())
            {
                return true;
            }

            return base.OnBackButtonPressed();
        }

        protected override void DisposePage()
        {
            // Unsubscribe from events to avoid memory leaks
            ViewModel.DrawingSelectionClicked -= ViewModel_DrawingSelectionClicked;
            // Any handler added to ViewModel, Loader or FreeViewerHandler needs a matching removal
            // here, or those objects keep this page referenced. DrawingTypeClicked is paired with
            // ViewModel_BimSelectionApplied, so the names must match exactly.
            ViewModel.DrawingTypeClicked -= ViewModel_BimSelectionApplied;
            ViewModel.LocationClicked -= ViewModel_LocationClicked;
            ViewModel.RegistrationsChanged -= ViewModelRegistrationsChanged;
            ViewModel.Opening3D -= ViewModel_Opening3D;
            ViewModel.Closing3D -= ViewModel_Closing3D;
            ViewModel.ProviderChanged -= ViewModel_ProviderChanged;
            ViewModel.FreeViewerReady -= ViewModel_FreeViewerReady;
            ViewModel.ToggledFullScreen -= ViewModel_ToggledFullScreen;
            ViewModel.CubeReady -= ViewModel_CubeReady;
            ViewModel.LoadFreeViewerFailed -= ViewModel_LoadFreeViewerFailed;
            ViewModel.RemoveCutGizmo -= ViewModel_RemoveCutGizmo;
            ViewModel.RemoveMeasuring -= ViewModel_RemoveMeasuring;
            ViewModel.TaskReplyClicked -= ViewModel_TaskReplyClicked;
            ViewModel.CaptureAddClicked -= ViewModel_CaptureAddClicked;
            ViewModel.LocationChanged -= ViewModel_LocationChanged;
            ViewModel.RoomsLoaded -= ViewModel_RoomsLoaded;
            ViewModel.ZonesLoaded -= ViewModel_ZonesLoaded;

            Loader.BuildingUpdated -= Loader_BuildingUpdated;

            // Null-conditional calls skip views that were never created.
            TileView?.Dispose();
            CubeView?.Dispose();
            _SiteWalkNavigatorView?.Dispose();
            StatusBar?.Dispose();

            FreeViewerHandler.ModelReady -= OnModelReady;
            FreeViewerHandler.ModelUpdateAvailable -= OnModelUpdateAvailable;
            FreeViewerHandler.DownloadAlertAppearing -= OnDownloadAlertAppearing;
            FreeViewerHandler.DownloadClosed -= OnDownloadClosed;
            FreeViewerHandler.DownloadSucceeded -= OnDownloadSucceeded;
            FreeViewerHandler.DownloadDeclined -= OnDownloadDeclined;
            FreeViewerHandler.WillUpdateModel -= OnWillUpdateModel;
            // Cleared only after all its handlers are removed; code that reads it after disposal
            // sees null.
            FreeViewerHandler = null;
        }

        protected void SetOpenGLVisibility(bool visible)
        {
            // Only Android toggles renderer visibility; elsewhere this method does nothing.
            if (Device.RuntimePlatform == Device.Android)
            {
                TileView?.SetRendererVisibility(visible);

                // Only the view shown in the secondary slot is toggled, so a cube or site-walk
                // view that isn't displayed keeps its state.
                View currentContent = GetCurrentSecondaryViewContent();

                if (currentContent != null && currentContent == CubeView)
                {
                    CubeView.SetRendererVisibility(visible);
                }


                // To make the map reopen after navigating back in conjunction with Xamarin 4.8 OpenGL bugfix.
                if (currentContent != null && currentContent == SiteWalkNavigatorView)
                {
                    SiteWalkNavigatorView.SetVisibility(visible);
                }
            }
        }

        private void BackButton_OnButtonClicked(object sender, EventArgs e)
        {
            // Pops the page only when no drawing selection is stacked.
            if (!PopDrawingsInNavigationStack())
                Navigation.PopAsyncFixed();
        }

        private bool PopDrawingsInNavigationStack()
        {
            if (ViewModel.HasDrawingsInNavigationStack)
            {
                // Both overlays close before PopSelection, so neither stays open over the previous
                // drawing. Returns true when a selection was popped, letting callers skip normal
                // navigation.
                CloseBottomSheet2D();
                CloseCallout3D(true);
                ViewModel.PopSelection();
                return true;
            }

            return false;
        }

        private void CloseButton_OnButtonClicked(object sender, EventArgs e)
        {
            // Closes the page as a modal, unlike BackButton_OnButtonClicked, which pops it from
            // the stack.
            Navigation.PopModalAsyncFixed();
        }

        private async void HandleMapTypeBottomSheet()
        {
            // An open 2D sheet is closed before the maps sheet is handled.
            if (BottomSheet2D != null)
            {
                await CloseBottomSheet2D();
            }

            // A new maps sheet is built only when BottomSheetMaps is null.
            if (BottomSheetMaps != null)
            {
                await CloseBottomSheet2D();
            }
            else
            {
                // The following deselects any drawings and hides spot, if any.
                // However, that should not occur when ViewLocation mode is enabled,
                // since in that mode, the user is expected to select a location (perhaps of a different drawing)
                if (ViewModel.Mode != Mode.ViewLocation)
                {
                    DeselectAndHideSpot();
                }

                // The sheet can't go fullscreen, background taps don't close it, and it leaves
                // room for the safe-area inset.
                var config = new BottomSheetConfiguration { AllowFullscreen = false, CloseOnBackgroundClicked = false, AccountForSafeAreaInset = true };

                // ViewModel.Selection is read without a null check, so a selection must exist when
                // the sheet is built.
                BottomSheetMaps = new BottomSheetMaps(config, ViewModel.Selection.SelectedMapTypeItem, ViewModel.SelectedMapLayerTypeCategory, ViewModel.GisLayers, ViewModel.MapCache)
                {
                    ContainerHeight = MainGrid.Height,
                    OnMapTypeItemTapped = BottomSheetMaps_OnItemTapped,
                    OnGisLayerSelectionChanged = BottomSheetMaps_GisLayerSelectionChanged,
                    OnMapLayerCategoryChanged = BottomSheetMaps_OnMapLayerCategoryChanged
                };

                // Subscribed before the push so the handler is attached for the sheet's whole time
                // on screen.
                BottomSheetMaps.Disappeared += BottomSheetMaps_OnDisappeared;

                DrawingBottomSheetLayout.Push(BottomSheetMaps);
            }
        }

        private void StatusBar_OnSizeChanged(object sender, EventArgs e)
        {
            // Button margins depend on the status bar's size, so they are recomputed on every size
            // change.
            UpdateButtonMargins();
        }
    }
}
