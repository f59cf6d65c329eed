/*
 * Lays out the 2D drawing grid beside or below a secondary 3D cube or site-walk view, depending on
 * the main grid's aspect ratio, and runs 2D/3D measuring, AR launch, screenshots and GPS location
 * handling for the page. A size change flows from MainGrid_SizeChanged into UpdateSecondaryLayout,
 * which calls AddSecondaryLayoutContent to size the grid rows and columns and then switches
 * renderer visibility, the expand button and the button margins. Measuring state is kept in the
 * view model flags IsMeasuring, IsAxisMeasuring and IsAxisCutting, which the start and stop
 * methods set before they call CubeView or TileView. Opening AR hides the OpenGL view and opens a
 * modal page; when that page is popped, visibility, position, registration mode and the element
 * filter are restored.
 */
namespace Field.Views
{
    using Common;
    using Common.BimEngine;
    using Common.Controls;
    using Common.Controls.Maps;
    using Common.DependencyServices;
    using Common.Extensions;
    using Common.Interfaces;
    using Common.Models;
    using Common.RegistrationMethods;
    using Common.RenderingEngine.TiledBackground;
    using Common.Resources;
    using Common.Rooms;
    using Common.Util;
    using Common.Utilities;
    using Common.ViewModels;
    using Common.ViewModels.DataOverlays;
    using Common.Views;
    using Common.Views.Registration;
    using Calbedex.GIS.Mobile.OfflineMaps;
    using RalsaRo.Geometry2D;
    using RalsaRo.Geometry3D;
    using Field.Caching;
    using Field.ClientRegistrations;
    using Field.Controls;
    using Field.Managers;
    using Field.Models;
    using Field.Utilities;
    using Field.ViewModels;
    using Field.Views.Observations;
    using Rg.Plugins.Popup.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// The drawing page.
    /// </summary>
    public partial class DrawingPage : ExtendedContentPage
    {



        /// <summary>
        /// Queues all grid changes on the main thread. A null contentView only re-sizes the
        /// existing layout and does not change the stacking order.
        /// </summary>
        private void AddSecondaryLayoutContent(Layout contentView = null)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (contentView != null)
                {
                    // The check stops the same view from being added to Grid3D twice when the
                    // layout is refreshed repeatedly.
                    if (!Grid3D.Children.Contains(contentView))
                    {
                        Grid3D.Children.Add(contentView);
                        Grid3D.LowerChild(contentView);
                    }
                    // LowerChild sends a view to the back. Lowering the other two views after the
                    // content pushes them behind it, so the passed view ends up in front of the
                    // cube and site-walk views.
                    var layouts = new List<Layout>() { CubeView, SiteWalkNavigatorView };
                    foreach (var layout in layouts.Where(x => x != contentView && x != null))
                    {
                        if (Grid3D.Children.Contains(layout))
                        {
                            Grid3D.LowerChild(layout);
                        }
                    }
                }

                // Before the first layout pass Width and Height are -1, so sizing is skipped until
                // the grid has a real size.
                if (MainGrid.Width < 0 || MainGrid.Height < 0)
                {
                    return;
                }

                // A square grid counts as horizontal here, while MainGrid_SizeChanged uses a
                // strict comparison.
                IsHorizontalLayout = MainGrid.Width >= MainGrid.Height;

                if (IsHorizontalLayout)
                {
                    if (contentView != null)
                    {
                        contentView.Padding = new Thickness(0.5, 0, 0, 0);
                    }
                    Grid.SetRow(Grid3D, 0);
                    Grid.SetColumn(Grid3D, 1);

                    Vertical3D.Height = 0;
                    // On a tablet the secondary view takes two thirds of the width, so 1200 wide
                    // gives 800. On a phone it takes the larger of the height and half the width,
                    // so 800x400 gives 400.
                    var screenSecondaryViewSize = Device.Idiom == TargetIdiom.Tablet ? MainGrid.Width * 2 / 3 : Math.Max(MainGrid.Height, MainGrid.Width / 2);
                    // The width is 0 when no secondary view is shown, the full grid width when it
                    // is full screen, and the computed size otherwise.
                    Horizontal3D.Width = ViewModel.ShowingSecondaryView ? ViewModel.ShowingFullScreen ? MainGrid.Width : screenSecondaryViewSize : 0;
                }
                else
                {
                    if (contentView != null)
                    {
                        contentView.Padding = new Thickness(0, 0.5, 0, 0);
                    }
                    Grid.SetRow(Grid3D, 1);
                    Grid.SetColumn(Grid3D, 0);

                    Horizontal3D.Width = 0;
                    // Portrait mirrors the horizontal case: on a 400x800 phone, Max(400, 400)
                    // gives a secondary height of 400.
                    var screenSecondaryViewSize = Device.Idiom == TargetIdiom.Tablet ? MainGrid.Height * 2 / 3 : Math.Max(MainGrid.Width, MainGrid.Height / 2);
                    Vertical3D.Height = ViewModel.ShowingSecondaryView ? ViewModel.ShowingFullScreen ? MainGrid.Height : screenSecondaryViewSize : 0;
                }

                // Grid2D moves to row and column 1 only when the secondary view is both shown and
                // full screen; otherwise it stays at 0,0.
                var index = ViewModel.ShowingFullScreen && ViewModel.ShowingSecondaryView ? 1 : 0;
                Grid.SetRow(Grid2D, index);
                Grid.SetColumn(Grid2D, index);
            });
        }

        /// <summary>
        /// Re-lays out the page and then syncs the secondary view's state. Passing a ThreeDView
        /// shows the cube renderer and hides the site walk, passing the site-walk navigator does
        /// the reverse, and passing null only refreshes the layout and the buttons. The callback is
        /// invoked last.
        /// </summary>
        private void UpdateSecondaryLayout(Layout content = null, Action callback = null)
        {
            AddSecondaryLayoutContent(content);

            if (content is ThreeDView)
            {
                ViewModel.IsShowingSiteWalk = false;
                // When no site is loaded, measurements default to metric.
                CubeView.DisplayMeasurementsAsMetric = ProjectCache.Instance.Bim.Site?.IsMetric ?? true;
                CubeView.RequestRefresh(true);
                CubeView.AllowElevationControl = ViewModel.AllowElevationControl;
                CubeView.SetRendererVisibility(true);
                SiteWalkNavigatorView.SetVisibility(false);
            }
            else if (content is Field.Controls.SiteWalkNavigatorView)
            {
                ViewModel.IsShowingSiteWalk = true;
                SiteWalkNavigatorView.SetVisibility(true);
                CubeView.SetRendererVisibility(false);
            }

            TileView?.RequestRefresh();

            // The expand button is only repositioned while a secondary view is visible.
            if (ViewModel.ShowingSecondaryView)
            {
                UpdateExpand3DButton();
            }

            Device.BeginInvokeOnMainThread(UpdateButtonMargins);
            ViewModel.UpdateVisibility();
            UpdateRegistrations();

            callback?.Invoke();
        }

        /// <summary>
        /// Positions and rotates the expand button on the edge between the 2D and secondary views.
        /// In full screen it is pushed past the top safe-area inset plus 4, so an inset of 20 gives
        /// an offset of 24. It is rotated 90 in landscape and 180 in portrait. Otherwise it is
        /// pulled 10 back over the edge and rotated -90 or 0.
        /// </summary>
        private void UpdateExpand3DButton()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Expand3DButton.VerticalOptions = IsHorizontalLayout ? LayoutOptions.Center : LayoutOptions.Start;
                Expand3DButton.HorizontalOptions = IsHorizontalLayout ? LayoutOptions.Start : LayoutOptions.Center;
                if (ViewModel.ShowingFullScreen)
                {
                    var height = DependencyServiceFactory.AppUtils.GetSafeAreaInset().Top + 4;
                    Expand3DButton.TranslationY = IsHorizontalLayout ? 0 : height;
                    Expand3DButton.TranslationX = IsHorizontalLayout ? height : 0;
                    Expand3DButton.Rotation = IsHorizontalLayout ? 90 : 180;
                }
                else
                {
                    Expand3DButton.TranslationY = IsHorizontalLayout ? 0 : -10;
                    Expand3DButton.TranslationX = IsHorizontalLayout ? -10 : 0;
                    Expand3DButton.Rotation = IsHorizontalLayout ? -90 : 0;
                }
            });
        }

        /// <summary>
        /// Recomputes button margins from the safe area, the device size and the page status bar
        /// height. Because it reads layout heights, it is queued on the main thread after layout
        /// changes.
        /// </summary>
        private void UpdateButtonMargins()
        {
            var standardThickness = new Thickness(5);
            var safeAreaInsets = DependencyServiceFactory.AppUtils.GetSafeAreaInset();
            var deviceSize = DependencyServiceFactory.AppUtils.GetDeviceDimensions();

            // Top buttons sit 5 below the status stack. A 30-high stack gives a top margin of 35;
            // a missing stack counts as 0.
            var relativeTopConstraint = standardThickness.Add(new Thickness(0, PageStatusStackLayout?.Height ?? 0, 0, 0));
            var isInLandscape = deviceSize.Width > deviceSize.Height;
            // Only a modal page on a device with a bottom inset replaces the bottom margin with
            // that inset.
            var relativeBottomConstraint = safeAreaInsets.Bottom > 0 && ViewModel.IsModal ?
                new Thickness(standardThickness.Left, standardThickness.Top, standardThickness.Right, safeAreaInsets.Bottom)
                : standardThickness;

            StatusBarOverlay.HeightRequest = safeAreaInsets.Top;
            Stack2DTopCenterButtons.Margin = relativeTopConstraint;
            Frame2DTopRightButtons.Margin = relativeTopConstraint;
            Stack2DTopLeftButtons.Margin = relativeTopConstraint;
            Stack3DTopRightButtons.Margin = isInLandscape ? relativeTopConstraint : standardThickness; // does not have a float bar when in landscape
            Frame3DBottomLeftButtons.Margin = relativeBottomConstraint;
            Frame3DBottomRightButtons.Margin = relativeBottomConstraint;
            Stack3DScreenShotButtons.Margin = relativeBottomConstraint;
            Stack3DMeasureButtons.Margin = new Thickness(standardThickness.Left + 5, standardThickness.Top, standardThickness.Right, standardThickness.Bottom + 5);

            AbsoluteLayout.SetLayoutFlags(DrawingButtonLayout, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            // With an 812-high device and a 34 bottom inset this is about 4.19, so in modal mode
            // the layout's Y becomes about 0.958. That lifts it above the inset instead of
            // anchoring it at the bottom (1). The width is 90% and a height of -1 lets it size
            // itself.
            var percentageBottomInset = safeAreaInsets.Bottom > 0 ? safeAreaInsets.Bottom / deviceSize.Height * 100 : 0;
            if (ViewModel.IsModal)
            {
                AbsoluteLayout.SetLayoutBounds(DrawingButtonLayout, new Rectangle(0.5, (100 - percentageBottomInset) / 100, 0.9, -1));
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(DrawingButtonLayout, new Rectangle(0.5, 1, 0.9, -1));
            }

            var hasItems2DStack = ViewModel.ShowingSecondaryView && ((!ViewModel.ShowBackButton && !ViewModel.ShowClose2DButton) || ViewModel.Mode == Mode.ScreenCapture);
            // The width is the shorter device side, minus 160 when the stack has no items of its
            // own. A 375x812 device gives 215, or 375 when hasItems2DStack is true.
            Stack2DTopCenterButtons.WidthRequest = Math.Min(deviceSize.Width, deviceSize.Height) - (hasItems2DStack ? 0 : 160);
        }



        /// <summary>
        /// Builds the 3D view from the view model's engine-ready state and wires all of its events
        /// to this page's handlers.
        /// </summary>
        private void CreateCubeView()
        {
            CubeView = new ThreeDView(ViewModel.FreeEngineReady);
            CubeView.Tapped += CubeView_Tapped;
            CubeView.Rotated += CubeView_Rotated;
            CubeView.Moved += CubeView_Moved;
            CubeView.ElementSelected += CubeView_ElementSelected;
            CubeView.ScreenshotTaken += CubeView_ScreenshotTaken;
            CubeView.GPUBuffersDisposed += CubeView_GPUBuffersDisposed;
            CubeView.FreeFilesDeleted += CubeViewOnFreeFilesDeleted;

            CubeView.SetBinding(IsVisibleProperty, nameof(ViewModel.Show3DView), BindingMode.OneWay); // needed to update the views when switching between calendar dates 
        }



        /// <summary>
        /// Missing 3D files are reported before the view is cleared, so the report can still read
        /// the current model data.
        /// </summary>
        private void CubeViewOnFreeFilesDeleted()
        {
            ReportCubeViewFilesError();
            Clear3DView();
        }

        /// <summary>
        /// Gathers diagnostics about the selected building's model and cache paths and sends them
        /// as a crash report. The passed exception is used when there is one, otherwise a generic
        /// missing-files exception.
        /// </summary>
        private void ReportCubeViewFilesError(Exception e = null)
        {
            try
            {
                // Get 3d path from the building
                var buildingID = ViewModel.Selection.Building.BaseID;
                string modelsPath;
                Loader.GetBasePaths(buildingID, out _, out modelsPath);

                // Get the CacheSubPath
                var cachePath = ViewModel.Selection.Building.CachePath;
                // The sub path keeps everything from the first "/site" (any case) onward. A match
                // at index 0, or no match at all, leaves "MISSING".
                var sitePreIndex = cachePath.IndexOf("/site", StringComparison.InvariantCultureIgnoreCase);
                var cacheSubPath = "MISSING";
                if (sitePreIndex > 0)
                {
                    cacheSubPath = cachePath.Substring(sitePreIndex);
                }

                Loader.GetOfflineDataErrorReportInfo(buildingID, out var elementsDirName, out var modelsBuildingID);
                CrashReporting.ReportError(e ?? new Exception("Some 3D files are missing and caused an error"), new string[] {
                        "The currently selected building ID is: " + ViewModel.Selection.Building.ID,
                        "Models building ID: " + modelsBuildingID,
                        "Currently loaded lucenePath: " + ViewModel.FreeModelData.ElementsDirName,
                        "Models lucenePath: " + elementsDirName,
                        "CacheSubPath: " + cacheSubPath,
                        "Files in root folder (recursively): " + string.Join(", ", FileUtilities.GetFilesRecursively(modelsPath))
                    });
            }
            catch
            {
                // if we get an error while trying to report some error, there is somthing more seriously wrong, so ignore it at this point.
            }
        }



        /// <summary>
        /// While measuring, the tile and mobile-icon spots are hidden so they are left out of the
        /// capture. LocationSelected is raised only after the screenshots complete.
        /// </summary>
        private void TakeScreenShot_Clicked(object sender, EventArgs e)
        {
            // Hiding GPS spot / rooms
            if (ViewModel.IsMeasuring)
            {
                TileView?.HideSpot(ResourceManager.Type.Tile);
                TileView?.HideSpot(ResourceManager.Type.Mobile_Icon);
            }

            TakeScreenshots(() =>
            {
                // Screenshots are actually taken in the OnSizeAllocated methods of the 2D and 3D views.
                LocationSelected?.Invoke(this, ViewModel.Selection);
            });
        }

        /// <summary>
        /// Handles orientation flips and plain resizes. Only a flip closes the bottom sheets and
        /// the 3D callout, and the sheet close is awaited before the layout is recomputed.
        /// </summary>
        private async void MainGrid_SizeChanged(object sender, EventArgs e)
        {
            var isHorizontalLayout = MainGrid.Width > MainGrid.Height;
            if (isHorizontalLayout != IsHorizontalLayout)
            {
                // primarily for TwinBIM, always close when switching between landscape and portrait, since the functionality
                // hides a lot of the view when in landscape mode.
                if (BottomSheet2D != null || BottomSheetMaps != null)
                {
                    await CloseBottomSheet2D();
                }

                CloseCallout3D(true);
            }

            IsHorizontalLayout = isHorizontalLayout;
            UpdateSecondaryLayout();
            ViewModel.UpdateFloatBarLabelText();
        }

        /// <summary>
        /// Replaces the caller's spot image through ref. Any old spot is always removed and the
        /// field is nulled, and a new one is created only when visible is true.
        /// </summary>
        private void SetCalloutSpot(ref Image calloutSpot, bool visible, Point? position = null, double paddingX = 0.0, double paddingY = 0.0)
        {
            if (calloutSpot != null)
            {
                PageGrid.Children.Remove(calloutSpot);
                calloutSpot = null;
            }

            if (!visible)
            {
                return;
            }
            var size = 20;
            // The 20x20 image is start-aligned so the translation below places its center on the
            // given position.
            calloutSpot = new Image
            {
                Source = ImageSource.FromFile("SpotTexture.png"),
                WidthRequest = size,
                HeightRequest = size,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            if (position != null)
            {
                // Centering trace: position (100, 50) with no padding gives translation (90, 40).
                calloutSpot.TranslationX = position.Value.X - 0.5 * size + paddingX;
                calloutSpot.TranslationY = position.Value.Y - 0.5 * size + paddingY;
            }

            // The spot is added at cell 0,0 and then the callout and bottom sheet are raised, so
            // the spot never covers them.
            PageGrid.Children.Add(calloutSpot, 0, 0);
            if (Callout3D != null)
            {
                PageGrid.RaiseChild(Callout3D);
            }
            if (BottomSheet2D != null)
            {
                PageGrid.RaiseChild(BottomSheet2D);
            }
        }



        /// <summary>
        /// Warns about the Vulkan requirement at most once per 24 hours.
        /// </summary>
        private async void ShowDeviceDeprecationInducedByVulkan()
        {
            // Only show once every 24 hours
            if ((DateTime.UtcNow - LastTimeVulkanDeprecationMessageShown).TotalHours < 24)
            {
                return;
            }

            // The timestamp is set before the alert is shown, so repeat calls within 24 hours
            // return even while the alert is still open.
            LastTimeVulkanDeprecationMessageShown = DateTime.UtcNow;

            string title = L.T("This device will soon not support 2D/3D");
            string message = L.T("This device does not support Vulkan", "We have upgraded our 2D/3D-viewer to provide the best experience and highest performance. This requires Vulkan, which is not supported by your device. \n\nFrom the next release you will be unable to use the 2D/3D features of the app. Please read more for a full list of devices that are Vulkan compatible.");
            string accept = L.T("Read more");
            string close = L.T("Close");

            bool showing = true;
            // Accepting opens the info page without waiting and shows the alert again. The loop
            // ends only when the close button is chosen.
            while (showing)
            {
                showing = await CalbedexUtil.GetCurrentPage().DisplayAlert(title, message, accept, close);
                if (showing)
                {
                    _ = Launcher.OpenAsync(new Uri("https://vulkan.gpuinfo.org/vulkansupport.php#android_devices"));
                }
            }
        }



        /// <summary>
        /// Checks AR support, then finds the floor below the 3D position, confirms through the info
        /// popup, and opens AR. On unsupported devices it shows the view model's reason, or a
        /// generic message when the reason is blank.
        /// </summary>
        private async void AugmentedRealityButton_OnButtonClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("AR", "AR button clicked");

            if (ViewModel.IsARSupported)
            {
                PickInfo pickInfo;
                try
                {
                    pickInfo = await CubeView.GetFloorYPos();
                }
                catch (IOException fileReadError)
                {
                    CrashReporting.ReportError(fileReadError);
                    CubeViewOnFreeFilesDeleted(); // This should recreate the cache if necessary
                    return;
                }

                if (pickInfo == null)
                {
                    // An explicit Y position is required when loading, so without a surface below the position AR cannot be opened.
                    await DisplayAlert(L.T("TwinBIM could not be opened"), L.T("Make sure there is a surface below your position in the 3D model."), L.T("OK"));
                    return;
                }

                // Only the accept action opens AR; cancelling does nothing.
                Common.Views.Popups.TwinBIMInfoPopup.Show(
                    () => OpenAR(pickInfo),
                    () => { }
                );
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(ViewModel.ARNotSupportedReason))
                {
                    _ = DisplayAlert(null, ViewModel.ARNotSupportedReason, L.T("OK"));
                }
                else
                {
                    _ = DisplayAlert(null, L.T("This device does not support AR"), L.T("OK"));
                }
            }
        }

        /// <summary>
        /// Builds the AR view model and pushes the AR page modally. It returns without opening
        /// anything when the model data, the selection or the site is missing, and reports the last
        /// two cases.
        /// </summary>
        private void OpenAR(PickInfo pickInfo)
        {
            if (ViewModel.FreeModelData == null)
            {
                return;
            }

            if (ViewModel.Selection == null || ProjectCache.Instance.Bim?.Site == null)
            {
                CrashReporting.ReportError("OpenAR null reference exception.", new[]
                {
                    $"ViewModel.Selection is null: {ViewModel.Selection == null}",
                    $"ProjectCache.Instance.Bim is null: {ProjectCache.Instance.Bim == null}",
                    $"ProjectCache.Instance.Bim?.Site is null: {ProjectCache.Instance.Bim?.Site == null}"
                });
                return;
            }

            CloseCallout3D(true);

            var isInfrastructure = ViewModel.Selection.Building.IsConstructionTypeInfrastructure();
            // Infrastructure buildings get an auto-start delay of 10 and a max model distance of
            // 50; other buildings get 0 and no limit.
            var arAutoStartDelay = isInfrastructure ? 10 : 0;
            double? arModelMaxDistance = isInfrastructure ? 50 : (double?)null;
            var filter = ElementFilter; //Don't reference the viewmodel in the ar page, it might change while the page is active
            var arViewModel = new ARViewModelBase(ViewModel.Selection, ViewModel.FreeModelData, ViewModel.BaseFilterID, ViewModel.ViewFilterIDs, filter, PropertyFilters,
                ProjectCache.Instance.Bim.Site.ElementIDProperty, pickInfo, arAutoStartDelay, arModelMaxDistance, ViewModel.Mode == Mode.ScreenCapture);
            var arPage = new ARPage(ViewModel.Mode, arViewModel, ViewModel.RegistrationManager, TileView.Rooms, TileView.PixelScale());
            arPage.LocationSelected += ArPage_LocationSelected;
            var navigation = new ExtendedNavigationPage(arPage);
            arPage.Popped += ARPage_OnPopped;
            Navigation.PushModalAsyncFixed(navigation);
            // OpenGL rendering is hidden while AR is shown and turned back on in ARPage_OnPopped.
            SetOpenGLVisibility(false);
        }

        /// <summary>
        /// Forwards the AR page's selection to this page's listeners and then detaches, so each AR
        /// page forwards at most one selection.
        /// </summary>
        void ArPage_LocationSelected(object sender, BimSelection e)
        {
            LocationSelected?.Invoke(sender, e);
            ((ARPage)sender).LocationSelected -= ArPage_LocationSelected;
        }

        /// <summary>
        /// Restores the page after the AR page closes. It re-enables OpenGL, syncs the 3D position
        /// and registration mode if the AR page changed them, deselects the current element and
        /// reloads the element filter.
        /// </summary>
        private void ARPage_OnPopped(object sender, EventArgs e)
        {
            var currentPage = (ARPage)sender;
            currentPage.Popped -= ARPage_OnPopped;

            SetOpenGLVisibility(true);
            if (currentPage.IsPositionChanged)
            {
                ViewModel.Update3DPosition();
            }

            if (currentPage.IsRegistrationModeChanged)
            {
                ViewModel.RegistrationMode = ViewModel.RegistrationManager.Mode;
            }

            DeselectElement(true);

            // reloading the elementfilter is required in case the base model or view goes through calendar status changes
            UpdateElementFilter(false);

            // When the AR page reports no selected location, the forwarding handler may still be
            // attached, so it is removed here.
            if (!currentPage.ARLocationSelected)
            {
                currentPage.LocationSelected -= ArPage_LocationSelected;
            }
        }



        private void Measure2DButton_OnButtonClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Measure", "Start", "2D");
            StartMeasuring2D();
        }

        /// <summary>
        /// Closes the overlays and starts 2D measuring at an optional start point. If a measurement
        /// is already running it is stopped first, so the new one starts fresh.
        /// </summary>
        private void StartMeasuring2D(Double2? startPoint = null)
        {
            CloseBottomSheet2D();
            CloseCallout3D(true);

            if (TileView == null)
            {
                return;
            }

            if (ViewModel.IsMeasuring)
            {
                TileView.StopMeasuring();
            }

            ViewModel.IsMeasuring = true;
            TileView.StartMeasuring(startPoint);
            UpdateRegistrations();
        }

        /// <summary>
        /// Switches the 3D view into axis or point-to-point measuring. Cutting is always reset and
        /// the cut slider hidden. Axis mode stops point-to-point measuring before enabling the
        /// axes, and point-to-point mode turns off the axes and the cut before starting.
        /// </summary>
        private void StartMeasuring3D(bool axisMeasure)
        {
            CloseBottomSheet2D();
            CloseCallout3D(true);

            if (CubeView == null)
            {
                return;
            }

            ViewModel.IsMeasuring = true;
            ViewModel.IsAxisCutting = false;
            ViewModel.ShowMeasureAxisCutSlider = false;

            if (axisMeasure)
            {
                ViewModel.IsAxisMeasuring = true;
                CubeView.StopMeasuring();
                CubeView.MeasureAxes(true);
            }
            else
            {
                ViewModel.IsAxisMeasuring = false;
                CubeView.MeasureAxes(false);
                CubeView.AxisMeasureCut(false);
                CubeView.StartMeasuring();
            }
        }

        /// <summary>
        /// The 3D view is measured whenever a secondary view is shown, otherwise the 2D drawing.
        /// </summary>
        private void StartMeasuring_OnButtonClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Measure", "Start", ViewModel.ShowingSecondaryView ? "3D" : "2D");
            if (ViewModel.ShowingSecondaryView)
            {
                StartMeasuring3D(false);
            }
            else
            {
                StartMeasuring2D();
            }
        }

        private void StartAxisMeasuring_OnButtonClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Measure", "Start axis measuring", "3D");
            StartMeasuring3D(true);
        }

        private void AxisMeasureCut_OnButtonClicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Measure", "Start axis measure cut", "3D");
            // Each click toggles the cut; the view model flag and the cube view are kept in step.
            ViewModel.IsAxisCutting = !ViewModel.IsAxisCutting;
            CubeView.AxisMeasureCut(ViewModel.IsAxisCutting);
        }

        private void ViewModel_RemoveMeasuring(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Measure", "Stop", ViewModel.ShowingSecondaryView ? "3D" : "2D");
            StopMeasuring();
        }

        /// <summary>
        /// Clears every measuring flag and stops both views. The null checks cover a page where
        /// either view has not been created.
        /// </summary>
        private void StopMeasuring()
        {
            ViewModel.IsMeasuring = false;
            ViewModel.IsAxisCutting = false;
            ViewModel.IsAxisMeasuring = false;
            CubeView?.StopMeasuring();
            TileView?.StopMeasuring();
            UpdateRegistrations();
        }

        /// <summary>
        /// The button IDs are MeasuringMode names, so MeasureButtonGroup_ValueChanged can parse
        /// them back into the enum.
        /// </summary>
        private void SetupMeasureUI()
        {
            MeasureAxisCuttingSlider.Value = DefaultSliderValue;

            MeasureButtonGroup.SelectedButtonID = ViewModel.DefaultMeasuringMode.ToString();
            MeasureButtonGroup.Buttons = new List<GroupButtonItem>
            {
                new GroupButtonItem()
                {
                    ID = MeasuringMode.AxisMeasureCut.ToString(),
                    Text = L.T("Laser")
                },
                new GroupButtonItem()
                {
                    ID = MeasuringMode.AxisMeasure.ToString(),
                    Text = L.T("3-axis laser")
                },
                new GroupButtonItem()
                {
                    ID = MeasuringMode.FreeMeasure.ToString(),
                    Text = L.T("Point to point")
                }
            };
        }

        private void MeasureButtonGroup_ValueChanged(object sender, GroupButtonItem e)
        {
            // Enum.Parse throws for an ID that is not a MeasuringMode name; the IDs set in
            // SetupMeasureUI always parse.
            var mode = (MeasuringMode)Enum.Parse(typeof(MeasuringMode), e.ID);
            StartMeasuring(mode);
        }

        /// <summary>
        /// Applies the mode chosen in the measure button group.
        /// </summary>
        private async void StartMeasuring(MeasuringMode measuringMode)
        {
            switch (measuringMode)
            {
                case MeasuringMode.AxisMeasure:
                    Analytics.TrackEvent("Measure", "Start axis measuring", "3D");
                    StartMeasuring3D(true);
                    break;
                case MeasuringMode.AxisMeasureCut:
                    Analytics.TrackEvent("Measure", "Start axis measure cut", "3D");
                    ViewModel.ShowMeasureAxisCutSlider = false;

                    // If axis measuring is off, starting it resets IsAxisCutting to false, so the
                    // toggle below turns the cut on. If axis measuring is already on, choosing
                    // this mode again turns the cut off.
                    if (!ViewModel.IsAxisMeasuring)
                    {
                        StartMeasuring3D(true);
                    }

                    ViewModel.IsAxisCutting = !ViewModel.IsAxisCutting;
                    CubeView.AxisMeasureCut(ViewModel.IsAxisCutting);
                    break;
                case MeasuringMode.FreeMeasure:
                    Analytics.TrackEvent("Measure", "Start", "3D");
                    StartMeasuring3D(false);
                    break;
            }
        }

        /// <summary>
        /// The clip plane moves by the change since the last value: 0.5 to 0.7 moves it by 0.2.
        /// </summary>
        private void AxisMeasureCutSlider_OnValueChanged(object sender, ValueChangedEventArgs e)
        {
            var diff = e.NewValue - PreviousSliderValue;
            PreviousSliderValue = e.NewValue;
            CubeView.AxisMeasureAdjustClipPlane((float)diff);
        }

        private void AxisMeasureCutSlider_OnDragCompleted(object sender, EventArgs e)
        {
            // PreviousSliderValue is assigned before Value, so the ValueChanged raised by the
            // reset sees a difference of 0 and does not move the clip plane.
            MeasureAxisCuttingSlider.Value = PreviousSliderValue = DefaultSliderValue;
        }

        private void ViewModel_LocationChanged(object sender, RalsaRo.Geometry2D.Double2 position)
        {
            // Moves the device icon on the drawing to each new GPS position.
            TileViewShowSpot(ResourceManager.Type.Mobile_Icon, mapPosition: position);
        }

        private void ViewModel_LocationClicked(object sender, MapPosition position)
        {
            // The check area is the drawing's bounds updated with points half its size beyond each
            // side. For a 0..100 drawing those points are -50 and 150.
            var area = new AABS(TileView.TileProvider.Min, TileView.TileProvider.Max);
            area.Update(area.Min - area.Size * 0.5);
            area.Update(area.Max + area.Size * 0.5);
            // When a map is shown, the view animates to the position even if it lies outside the
            // drawing.
            if (area.Contains(position.Center) || ViewModel.ShowingMap)
            {
                // position is in draw - quick animation (center to device position)
                TileView.AnimateTo(position);
            }
            else
            {
                // position is not in draw - do not animate
                _ = DisplayAlert(L.T("You are too far away"), L.T("Your current GPS position is not located on the drawing."), L.T("OK"));
            }
        }
    }
}
