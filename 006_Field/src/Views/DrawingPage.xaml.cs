using Common;
using Common.BimEngine;
using Common.Controls;
using Common.Enums;
using Common.Models;
using Common.Resources;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using RalsaRo.Geometry3D.Transformations;
using Field.Caching;
using Field.Controls;
using Field.Models;
using Field.Repositories;
using Field.Services;
using Field.Utilities;
using Field.ViewModels;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Services;
using TileEngine;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Common.Resources.ResourceManager;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Forms.Point;
using RectangleF = RalsaRo.Geometry2D.RectangleF;
using Double2 = RalsaRo.Geometry2D.Double2;
using Double3 = RalsaRo.Geometry3D.Double3;
using LocationLinkTypeEnum = Field.Service.LocationLinkTypeEnum;
using Common.Services.Navigation;
using Field.Service;
using Type = Common.Resources.ResourceManager.Type;
using static Field.Utilities.FieldChecklistUtilities;
using Common.Utilities.Error;

namespace Field.Views
{
    public partial class DrawingPage : ExtendedContentPage
    {
        /// <summary>
        /// Sets the selected room and selected zones
        /// </summary>
        private void SetSelectedRoomAndZones()
        {
            // Deselect room and zones
            ViewModel.DeselectRoom();
            ViewModel.DeselectZones();

            var position = ViewModel.Selection.GetPosition();

            // If position null
            if (!position.HasValue) return;

            // Get the filter that should be applied
            var locationLinkType = ViewModel.RegistrationManager.ChecklistFilter?.GetLocationLinkType().LinkType;
            // A control plan registration filter takes precedence over the checklist filter when
            // both are set.
            if (ViewModel.RegistrationManager.ControlPlanRegistrationFilter != null)
            {
                locationLinkType = ViewModel.RegistrationManager.ControlPlanRegistrationFilter.GetLocationLinkType().LinkType;
            }

            // Select room
            if (locationLinkType == null || (locationLinkType == LocationLinkTypeEnum.Room || locationLinkType == LocationLinkTypeEnum.Position))
            {
                var room = position.Value.GetRoom(TileView.Rooms, TileView.PixelScale());
                ViewModel.SelectRoom(room);
            }

            // Select zones
            if (locationLinkType == null || (locationLinkType == LocationLinkTypeEnum.ZoneLayer || locationLinkType == LocationLinkTypeEnum.Position))
            {
                var zones = TileView.GetZones(position.Value);
                ViewModel.SelectZones(zones);
            }
        }

        /// <summary>
        /// Cutting and measuring are turned off before the provider changes, since cutting lines
        /// and measurements belong to the previous drawing.
        /// </summary>
        private async void ViewModel_ProviderChanged(object sender, TileEngine.TileProvider.TileProviderBase provider)
        {
            ViewModel.IsCutting = false;
            ViewModel.IsMeasuring = false;
            if (IsFreeViewerReady) CubeView?.CutAtSelection(ViewModel.IsCutting);
            TileView?.StopMeasuring();
            SetProvider(provider);
            UpdateRegistrations();
        }

        private void TileView_OtherGestureDetected(object sender, EventArgs e)
        {
            // On phones, any gesture other than a tap collapses the bottom sheet to its first
            // step. On tablets it stays as it is.
            if(Device.Idiom != TargetIdiom.Tablet) BottomSheet2D?.TranslateToFirstStep();
        }

        private Layout GetCurrentSecondaryViewContent()
        {
            var layout2 = Grid3D;

            // Children are searched from last to first, so the most recently added 3D or site-walk
            // view is returned.
            foreach (View child in layout2.Children.Reverse())
            {
                if (child is ThreeDView cubeView) { return cubeView; }
                if (child is SiteWalkNavigatorView siteWalkView) { return siteWalkView; }
            }

            return null;
        }

#if DRAWINGPAGE_TILEVIEW_TAPPED
        // A tap handler of another version of this page: it calls a filter bar, cutting lines and
        // page types no file holds. The tile view's taps go to TileView_Tap (DrawingPage.TileViewTap.xaml.cs).
        private async void TileView_Tapped(object sender, MR.Gestures.TapEventArgs e)
        {
            // Taps are ignored while loading or while a popup is open.
            if (ViewModel.Selection == null || !ViewModel.IsViewVisible || ViewModel.IsLoading || IsShowingPopup()) return;
            
            // Remove the pin when tapping on map and the user is not allowed to hide linked registrations
            if (TileView.Pin != null && !ViewModel.AllowedToHideRegistrations()) TileView.Pin = null;

            // Falls back to (0, 0) when the event has no points. The cutting branch below requires
            // X and Y to be above 0, so a tap with no points never moves a cutting line.
            var point = (e.Points.Count > 0) ? e.Points[0] : new Xamarin.Forms.Point(0, 0);
            //Get the tap point in the coordinate system of the tile view
            Xamarin.Forms.Point pointInDrawingPage = e.GetPosition((VisualElement)sender);
            Xamarin.Forms.Point pointInTileView = TileView.GetTapPositionOnSender(pointInDrawingPage);

            //Check if the tap should be registrated
            DrawingRegistration tappedRegistration = TileView.GetTappedRegistration(pointInTileView);
            // A tap on a registration marker opens that registration and ends the tap handling, so
            // no selection or measuring takes place.
            if (tappedRegistration != null)
            {
                OpenDrawingRegistrationInfo(tappedRegistration);
                return;
            }

            // Close callout when tapped
            if (Callout3D != null) CloseCallout3D(true);

            // Select location from user-tap on map
            if (ViewModel.Mode == Mode.SelectLocation) await SelectLocationFromMap(pointInDrawingPage, pointInTileView);

            // Hide filter bar (if needed)
            HideFilterBarAnimated();

            // Hide message if needed for late registration warning
            ViewModel.HideLateRegistrationMessageIfNeeded();

            // Hide info-bubble if needed
            ViewModel.HideExpiredInfoForChecklistIfNeeded();

            // First, try getting BIM element, i.e. what element type the user actually click on - null if nothing
            var bimElement = ViewModel.GetBimElementFromMap(pointInTileView);

            // Clear selection and filters, if no element / floor clicked
            if (ViewModel.CanClearSelectedArea(bimElement))
            {
                // Reset room and zones
                ViewModel.DeselectRoom();
                ViewModel.DeselectZones();

                // When a selection is cleared, the tap continues only if the construction pointer
                // or the tab button bar is showing; otherwise no bottom sheet opens and the filter
                // bar is left alone.
                if (!ViewModel.ShowingConstructionPointer && !ViewModel.ShowingButtonsInTabButtonBar)
                {
                    // Not showing construction pointer, which means that we shouldn't open any bottom sheets, or check the filter bar
                    return;
                }
            }

            // Check filter bar
            if (TryCloseFilterBar()) return;

            // Update measurement point
            if (ViewModel.IsMeasuring)
            {
                TileView.UpdateMeasurementPoint(pointInTileView);
                return;
            }
            // Update cutting line point AND angle
            else if (ViewModel.IsCutting && !ViewModel.ShowingSecondaryView && point.X > 0 && point.Y > 0)
            {
                // End cutting line if line has two points
                if (TileView.indexOfCuttingLinePoint == 1)
                {
                    // End cutting line - be able to drag around the current cutting line
                    TileView.StopCutting();

                    // If cutting on pdf -> Set back to false since user can drag cutting line
                    if (ViewModel.CurrentPageType == PageType.Drawing) ViewModel.IsCutting = false;

                    // Dragging might be happening
                    return;
                }

                // Update cutting line start or end point
                TileView.UpdateCuttingLinePoint(pointInTileView);

                // If cutting 2D
                if (ViewModel.CurrentPageType == PageType.Drawing)
                {
                    // And first cutting line already set
                    if (TileView.showLine)
                    {
                        // End cutting line - user can no longer drag cutting line around after this
                        TileView.StopCutting();

                        // Set back to false if not showing any secondary views
                        if (!ViewModel.ShowingSecondaryView) ViewModel.IsCutting = false;
                    }
                    // Showing first cutting line
                    else TileView.indexOfCuttingLinePoint = 1;
                }
            }

            // 2D -> 3D - try get elevation matching (or nothing, only if in view mode)
            if(!ViewModel.ShowingSecondaryView && ViewModel.CurrentPageType == PageType.Drawing)
            {
                // This has no effect if the view is already 3D
                var elevation = ViewModel.GetElevationFromMap(pointInTileView);

                // Set elevation if found
                if (elevation != null && !ViewModel.Selection.IsSameElevation(elevation))
                {
                    // If we chose a new elevation, clear any things that might be filtered
                    if (ViewModel.Selection.Elevation != null && elevation.ID != ViewModel.Selection.Elevation.ID)
                    {
                        ViewModel.ClearCutElevation();
                    }

                    ViewModel.Selection.Elevation = elevation;
                    ViewModel.ShowingSecondaryView = true;
                }
            }

            // Try get BimObject corresponding to clicked element
            var bimObject = BIMExtensions.GetBimObjectFromViewModel(ViewModel, bimElement);

            // If we have a secondary element view + we clicked a 3d element, display info
            if (ViewModel.ShowingSecondaryView && bimObject != null && bimElement.Type == ThreeDView.Element3DType.IFCelement && ViewModel.RegistrationManager.ControlPlanRegistrationFilter == null)
            {
                // Display callout with links and deviations
                if (ViewModel.CurrentPageType != PageType.SiteWalk && ElementFilter != null && Callout3D == null)
                {
                    // Only one callout exists at a time. A new one is created only when none is
                    // open, and the tap closes any open callout earlier on.
                    Callout3D = new DrawingCallout
                    {
                        RegistrationManager = ViewModel.RegistrationManager,
                        BimObject = bimObject,
                        TappedElement = bimElement,
                        IsFullScreen = ViewModel.IsFullScreen,
                        IFrameIsReady = ViewModel.IFrameAlreadyLoaded,
                    };
                    
                    Callout3D.InitiateCallout(CubeView.ClickPosition);
                    PageGrid.Children.Add(Callout3D);
                }

                // Display 3d deviations
                if (ViewModel.CurrentPageType != PageType.SiteWalk && ViewModel.ShowingDeviations && bimObject.Deviations != null && bimObject.Deviations.Count > 0)
                {
                    // Only the first deviation of the element is shown.
                    CubeView.DeviationElement = bimObject.Deviations[0];
                }
                else
                {
                    CubeView.DeviationElement = null;
                }
            }
        }
#endif

        /// <summary>
        /// Sets the tile view
        /// </summary>
        /// <param name="provider"></param>
        private void SetProvider(TileEngine.TileProvider.TileProviderBase provider)
        {
            if (TileView == null)
            {
                // The tile view is created and changed on the main thread. Its events and bindings
                // are attached only once, when it is first created.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    TileView = new DrawingTileMapView(ViewModel.SelectionMode, UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
                    {
                        TileProvider = provider,
                        Selection = ViewModel.Selection
                    };

                    TileView.SetBinding(VisualElement.IsVisibleProperty, "ShowStatusLabel", BindingMode.OneWay, new Common.Converters.NegateBooleanConverter());
                    TileView.SetBinding(DrawingTileMapView.DrawingLinksProperty, "DrawingLinks");
                    TileView.SetBinding(DrawingTileMapView.DrawingMarkupsProperty, "DrawingMarkups");
                    TileView.SetBinding(DrawingTileMapView.ViewportMinProperty, "ViewportMin");
                    TileView.SetBinding(DrawingTileMapView.ViewportMaxProperty, "ViewportMax");
                    TileView.SetBinding(DrawingTileMapView.ZonesProperty, "Zones");
                    TileView.SetBinding(DrawingTileMapView.RoomsProperty, "Rooms");
                    TileView.SetBinding(DrawingTileMapView.GisLayersProperty, "GisLayers");
                    TileView.SetBinding(DrawingTileMapView.EnableInstrumentationProperty, "ShowInstrumentation");

                    TileView.Tapped += TileView_Tap;
                    TileView.OtherThanTappedDetected += TileView_OtherGestureDetected;
                    TileView.ScreenshotTaken += TileView_ScreenshotTaken;
                    TileView.SizeChanged += TileView_SizeChanged;
                    TileView.OnInstrumentationChanged += OnInstrumentationChanged;

                    // Inserted at index 0 so it is drawn below the other children of the 2D grid.
                    Grid2D.Children.Insert(0, TileView);

                    SetupTileViewPosition();
                    UpdateRegistrations();
                    ViewModel.SetTileIsReady();
                    TileView.SetupDc2(ViewModel.Selection.BimDrawing?.Geometry.CachePath);
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    TileView.TileProvider = provider;
                    TileView.Selection = ViewModel.Selection;

                    SetupTileViewPosition();
                    TileView.DrawGisLayers();
                    ViewModel.SetTileIsReady();
                    TileView.SetupDc2(ViewModel.Selection.BimDrawing?.Geometry.CachePath);
                });
            }
        }

        private void OnInstrumentationChanged(object? sender, InstrumentationDisplay e)
        {
            _ = MainThread.InvokeOnMainThreadAsync(() =>
            {
                LastRenderTime2d.Text = e.LastRenderTime2d.ToString("F2");
                MedianRenderTime2d.Text = e.MedianRenderTime2d.ToString("F2");
                RenderTime992d.Text = e.RenderTime992d.ToString("F2");
            });
        }

        /// <summary>
        /// Gets called on the first resize
        /// and sets the zoom level on the tile view
        /// </summary>
        private void TileView_SizeChanged(object sender, EventArgs e)
        {
            // The handler unsubscribes itself so the fitted zoom is applied only once, on the
            // first resize, when the view has a real size. Later resizes keep whatever zoom the
            // user has set.
            TileView.SizeChanged -= TileView_SizeChanged;
            SetZoomLevel();
        }

        /// <summary>
        /// Sets the center and zoom level on the tile view and show spots
        /// </summary>
        private void SetupTileViewPosition()
        {
            if (ViewModel.Selection == null) return;

            // For zones the latitude/longitude takes priority. Otherwise the center is used, and
            // the map position is the last choice.
            if (ViewModel.Selection.LocationType == LocationType.Zone && ViewModel.Selection.LatitudeLongitude != null)
                TileView.Center = ViewModel.Selection.LatitudeLongitude.Value;
            else if (ViewModel.Selection.Center != null)
                TileView.Center = ViewModel.Selection.Center.Value;
            else if (ViewModel.Selection.MapPosition != null)
                TileView.Center = ViewModel.Selection.MapPosition.Value;

            SetZoomLevel();

            // In screen-capture mode the 2D target is not shown, and for full-BIM selections there
            // is no 2D target.
            if (ViewModel.Mode == Mode.ViewLocation || ViewModel.Mode == Mode.ScreenCapture)
            {
                if (ViewModel.ShowingMap && ViewModel.Selection.LatitudeLongitude != null)
                {
                    TileViewShowSpot(Type.Target, null, ViewModel.Selection.LatitudeLongitude);
                }
                else if (ViewModel.Selection.Target2D != null && ViewModel.Selection.LocationType != LocationType.FullBim && ViewModel.Mode != Mode.ScreenCapture)
                {
                    TileViewShowSpot(Type.Target, null, ViewModel.Selection.Target2D);
                }
                else if (ViewModel.Selection.MapPosition != null && ViewModel.ShowingSecondaryView)
                {
                    TileViewShowSpot(Type.CameraDirection, null, null);
                }
            }
            else if (ViewModel.Mode == Mode.SelectLocation)
            {
                if (ViewModel.ShowingMap && ViewModel.Selection.LatitudeLongitude != null)
                {
                    TileViewShowSpot(Type.Target, null, ViewModel.Selection.LatitudeLongitude);
                }
                // If user is showing map -> Keep showing that until user has selected a bim location.
                // Only change map over to new location when user has selected new bim location
                else if (ViewModel.Selection.MapPosition != null && ViewModel.Selection.LocationType != LocationType.FullBim)
                {
                    TileViewShowSpot(Type.Target, null, ViewModel.Selection.Target2D);
                }
            }

            // The user location spot is shown or hidden on every setup, so a stale spot does not
            // stay after the location is lost.
            if (ViewModel.UserLocation != null)
            {
                TileViewShowSpot(Type.UserLocation, null, ViewModel.UserLocation);
            }
            else
            {
                TileView.HideSpot(Type.UserLocation);
            }
        }

        /// <summary>
        /// Shows a spot at an offset or location
        /// </summary>
        /// <param name="type"></param>
        /// <param name="mapOffset"></param>
        /// <param name="mapPosition"></param>
        private async void TileViewShowSpot(Type type, Double2? mapOffset = null, Double2? mapPosition = null)
        {
            while (TileView == null) await Task.Delay(100);

            if (mapOffset != null)
            {
                TileView.ShowSpot(mapOffset.Value, type);
            }
            else if (mapPosition != null)
            {
                // The assignment stores the position on the tile view first, and its value is then
                // passed on to ShowSpot. With an offset, the spot moves relative to where it is
                // now instead.
                TileView.ShowSpot((Double2)(TileView.MapPosition = mapPosition), type);
            }
        }

        /// <summary>
        /// Sets the correct zoom level from ViewModel.Selection
        /// </summary>
        private void SetZoomLevel()
        {
            // Fitting to the bounding box needs the view's measured size. A Xamarin.Forms view
            // reports -1 for Width and Height until it has been laid out, so before that the
            // stored zoom level or the default is used.
            if (ViewModel.Selection.ZoomBoundingBox != null && TileView.Height > -1D && TileView.Width > -1D)
            {
                TileView.ZoomLevel = TileView.GetFittingZoomLevelForBoundingBox(ViewModel.Selection.ZoomBoundingBox);
                TileView.Center = ViewModel.Selection.ZoomBoundingBox.Center;
            }
            else if (ViewModel.Selection.ZoomLevel != null)
            {
                TileView.ZoomLevel = ViewModel.Selection.ZoomLevel.Value;
            }
            else
            {
                // default zoomlevel(auto)
                var defaultZoomLevel = TileView.DefaultZoomLevel();
                // The default zoom is saved on the selection, so later calls use the saved
                // ZoomLevel instead of computing it again.
                if (defaultZoomLevel != null)
                {
                    ViewModel.Selection.ZoomLevel = defaultZoomLevel;
                    TileView.ZoomLevel = defaultZoomLevel.Value;
                }
            }
        }

        /// <summary>
        /// Handles a tap on a 3D-element
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="point"></param>
        private void CubeView_Tapped(object sender, Point? point)
        {
            // Taps in the 3D view are handled only while the secondary view is showing.
            if (!ViewModel.ShowingSecondaryView)
                return;

            if (Callout3D != null)
                CloseCallout3D(true);

            cubeTapPoint = point;

            ViewModel.Selection.ClickDirection = CubeView.ClickDirection;
            ViewModel.Selection.CameraDirection = CubeView.CameraDirection;
            ViewModel.Selection.FieldOfViewY = CubeView.FieldOfViewY;
        }

        /// <summary>
        /// Opens a callout based on a clicked element
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="element"></param>
        private void CubeView_ElementSelected(object sender, int element)
        {
            ElementFilter?.SetMarked(element);

            // In free mode the view is redrawn so the newly marked element shows at once.
            if (CubeView?.FreeMode ?? false) CubeView?.RequestRefresh(true);
            Device.BeginInvokeOnMainThread(() => {
                OpenFolders(element);
            });
        }

        /// <summary>
        /// Updates content on map, when coordinate system is rotated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CubeView_Rotated(object sender, Double2 e)
        {
            if (ViewModel.Selection == null) return;

            // A zero rotation does not close the callout, so taps that don't rotate the view keep
            // it open.
            if (e.X != 0 || e.Y != 0) CloseCallout3D(true);

            ViewModel.Selection.CameraDirection = CubeView.CameraDirection;
            TileViewShowSpot(Type.CameraDirection);
        }

        /// <summary>
        /// Updates content on map, when camera is moved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CubeView_Moved(object sender, Double3 e)
        {
            CloseCallout3D(true);

            var oldPosition = ViewModel.Selection.MapPosition;
            Double2? mapPosition = ViewModel.Selection.Mapping?.To2D(e);

            ViewModel.TrySetMapPosition(mapPosition);

            Double2? mapOffset = null;
            // The offset is the distance the camera moved on the map, for example (12, 5) to (15,
            // 9) gives (3, 4). It is only set when both the old and the new position are known;
            // otherwise the spot is placed with no offset or position.
            if (oldPosition.HasValue && ViewModel.Selection.MapPosition.HasValue) mapOffset = ViewModel.Selection.MapPosition.Value - oldPosition.Value;

            TileViewShowSpot(Type.CameraDirection, mapOffset);
        }

        /// <summary>
        /// Event handler for when a cube has loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_CubeReady(object sender, EventArgs e)
        {
            UpdateCubeView(true);
        }

        /// <summary>
        /// Updates the cube view (if ready)
        /// </summary>
        /// <param name="setPosition"></param>
        private void UpdateCubeView(bool setPosition = true)
        {
            if (!ViewModel.ShowingSecondaryView || CubeView == null || ViewModel.Selection == null) return;

            int selectedElement;
            // Peeled elements are hidden before the selected element is marked. The selected
            // element is marked only when its value is above 0.
            if (ElementFilter != null)
            {
                foreach (int hiddenElement in ViewModel.GetPeeledColors())
                {
                    ElementFilter.AddHidden(hiddenElement);
                }
            }
            selectedElement = ViewModel.GetElementColor();
            if (selectedElement > 0) ElementFilter?.SetMarked(selectedElement);

            if (setPosition)
            {
                // If 3d view opens automatically
                if (ViewModel.Selection.BimDrawing == null)
                {
                    ViewModel.Selection.WorldPosition = CubeView.GetModelCenterPoint();
                }
                // Else, try setting position based on the selection and it's mappings
                else
                {
                    if (ViewModel.Selection.MapPosition == null)
                    {
                        // This shouldn't be possible, but if it is, it might give some info on what goes wrong
                        CrashReporting.ReportError(new NullReferenceException("ViewModel.Selection.MapPosition is null"));

                        ViewModel.Selection.WorldPosition = CubeView.GetModelCenterPoint();
                    }
                    else ViewModel.Selection.WorldPosition = ViewModel.Get3DPosition(ViewModel.Selection.MapPosition.Value);
                }

                // Update position
                CubeView.SetPosition(ViewModel.Selection.WorldPosition.Value);

                // If we have a saved camera direction, navigate there
                if (ViewModel.Selection.CameraDirection != null)
                {
                    CubeView.CameraDirection = ViewModel.Selection.CameraDirection.Value;
                    TileViewShowSpot(Type.CameraDirection);
                }
            }
        }

        public void OpenSiteWalk(APP_CaptureCompactItem siteWalkItem)
        {
            ViewModel.ShowingSecondaryView = true;

            UpdateRegistrations();
            CloseBottomSheet2D();
            UpdateSecondaryLayout(SiteWalkNavigatorView, SiteWalkNavigatorView.UpdateCameraDirection);

            SiteWalkNavigatorView.SetCaptureItem(siteWalkItem);
        }

        private void SiteWalkNavigatorViewOnCameraTransformChanged(object? sender, (Double2?, float) transform)
        {
            // Changes are ignored unless a site walk is in the secondary view. A null position
            // places the spot at zero.
            if (!ViewModel.IsShowingSiteWalk || !ViewModel.ShowingSecondaryView) return;
                
            ViewModel.TrySetMapPosition(transform.Item1);
            TileView?.ShowSpot(transform.Item1 ?? Double2.Zero, Type.CameraDirection, transform.Item2); 
        }

        /// <summary>
        /// Opens the 3D view
        /// </summary>
        private void Open3D()
        {
            // Set the set map position based on the current center possition if needed
            if (ViewModel.Selection.MapPosition == null)
                ViewModel.Selection.MapPosition = TileView?.Center;
            else
                TileView.Center = ViewModel.Selection.MapPosition.Value;

            ViewModel.ShowingSecondaryView = true;

            UpdateRegistrations();
            CloseBottomSheet2D();
            UpdateSecondaryLayout(CubeView, OpenFree3D);
        }

        /// <summary>
        /// Opens the 3D view in freemode
        /// </summary>
        private void OpenFree3D()
        {
            // Free mode starts only when the cube supports it and a handler exists.
            if (!CubeView.CanFreeMode || FreeViewerHandler == null) return;

            FreeViewerHandler.Selection = ViewModel.Selection;
            FreeViewerHandler.Start();

            if (ViewModel.Selection?.CameraDirection != null && CubeView != null)
            {
                CubeView.CameraDirection = ViewModel.Selection.CameraDirection.Value;
            }

            TileViewShowSpot(Type.CameraDirection);
        }

        /// <summary>
        /// Is Called whenever the viewModel says that the fullscreen mode
        /// is either started or ended.
        /// </summary>
        private void ViewModel_ToggledFullScreen(object sender, EventArgs eventArgs)
        {
            CloseCallout3D(true);
            UpdateCubeView(true);
            UpdateSecondaryLayout(GetCurrentSecondaryViewContent());
        }

        /// <summary>
        /// Is called whenever DrawingViewModel.FreeViewerReady is emitted
        /// Sets the correct model and sets free-mode if chosen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="loadedNewBuilding"></param>
        private void ViewModel_FreeViewerReady(object sender, bool loadedNewBuilding)
        {
            // When a new building is loaded, the element filter is reset before anything else, so
            // old hidden or marked elements are not kept.
            if (loadedNewBuilding)
            {
                // If we've changed our drawing file, clear it.
                ResetElementFilter();
            }

            // If we're not showing the secondary view. Don't update anything on the CubeView.
            if (!ViewModel.ShowingSecondaryView) return;

            IsFreeViewerReady = true;
            UpdateElementFilter(true, ViewModel.BaseFilterID, ViewModel.ViewFilterIDs);
            CubeView.SetScene(ViewModel.FreeModelData);
            CubeView.FreeMode = true;
            UpdateCubeView(true);

            if (CalculateOptimalCameraDirectionAndPositionTo3DElement)
            {
                NavigateToElement();
            }
        }
    }
}
