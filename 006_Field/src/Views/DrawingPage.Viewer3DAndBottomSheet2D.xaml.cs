/*
 * Drives the page's 3D viewer, the 3D filter popup, the loading of the 3D model and the 2D bottom
 * sheet shown after a tap on the drawing or map. NavigateToElement points the camera at the
 * selected element. It tries camera angles and distances, casts a ray through CubeView for each
 * one and groups the angles that hit the element into ViewRegion objects. FreeViewerHandler events
 * clear, reload or close the 3D scene, and HasRequested3DModelUpdate stays set from
 * OnWillUpdateModel until the download closes, succeeds or is declined. CreateBottomSheet2D wires
 * the sheet's events, and DisposeBottomSheet2D unwires them once the sheet reports DisposeReady.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using MiraTro.Shared.Utilities;
using NordeBex.ClientLib.Endpoints;
using NordeBex.ClientLib.Endpoints.Account.Data;
using NordeBex.ClientLib.Endpoints.Account.Properties;
using RalsaRo.Utilities;
using Calbedex.GIS.Mobile;
using RalsaRo;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Controls;
using Field.Models;
using Field.Models.GisModels;
using Field.Utilities;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views.Popups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Common;
using Common.BimEngine;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Resources;
using Common.Utilities;
using BimServer.Rendering;
using Rg.Plugins.Popup.Extensions;

namespace Field.Views {
	public partial class DrawingPage : ExtendedContentPage {
		/// <summary>
		/// Returns at once when no element is selected. When both a 3D target and a 2D target are
		/// known, it searches for a camera pose that sees the element. If the search finds nothing,
		/// it falls back to the target's own position. Because the method is async void, callers
		/// cannot await it.
		/// </summary>
		private async void NavigateToElement() {
			if (ViewModel.Selection.ElementID <= 0) return;

			if (ViewModel.Selection.TargetPosition != null && ViewModel.Selection.Target2D != null) {
				// Directions
				Double3 zPointingVector = new Double3(0, 0, 1);
				// Both angle steps are 30 degrees. Theta is the yaw around the Y axis and phi is
				// the pitch around the X axis.
				double dTheta = Math.PI / 6;
				double dPhi = Math.PI / 6;

				List<double> phiList = new List<double> {0};
				List<double> thetaList = new List<double> {0};

				// Subtracting double.Epsilon leaves a step of this size unchanged. Pitch stays
				// strictly below ±π/2, and each value is added with both signs.
				for (double phi = dPhi; phi < Math.PI * .5; phi += dPhi - double.Epsilon) {
					phiList.AddRange(new List<double> {phi, -phi});
				}
				// The second pass adds the half-step pitches (π/12, π/4, ...) after the full-step
				// ones. The loops below can stop early, so the coarse grid is always tried before
				// the finer angles.
				for (double phi = dPhi * .5; phi < Math.PI * .5; phi += dPhi - double.Epsilon) {
					phiList.AddRange(new List<double> {phi, -phi});
				}
				// Yaw covers the full circle, again with full steps first and half-step offsets
				// second.
				for (double theta = dTheta; theta < Math.PI * 2; theta += dTheta) {
					thetaList.Add(theta);
				}
				for (double theta = dTheta * .5; theta < Math.PI * 2; theta += dTheta) {
					thetaList.Add(theta);
				}

				ViewRegion bestViewRegion = null;

				// Distances are tried from farthest to nearest. The search stops at the first
				// distance whose best region is acceptable.
				List<double> distanceList = new List<double> {
					3,
					2,
					1,
					.5,
					.2
				};

				// Regions are collected separately for each distance, so a ViewRegion only ever
				// holds samples taken at one distance.
				foreach (double currentDistance in distanceList) {
					List<ViewRegion> admissibleViewRegions = new List<ViewRegion>();
					bool acceptableRegionFound = false;

					foreach (double phiCandidate in phiList) {
						foreach (var thetaCandidate in thetaList) {

							// Yaw and pitch are combined into one direction by rotating +Z. For
							// example, theta = 0 and phi = 0 give a camera direction of (0,0,1).
							var rotationMatrixTheta = Double4x4.CreateAxisRotation(thetaCandidate, new Double3(0, 1, 0));
							var rotationMatrixPhi = Double4x4.CreateAxisRotation(phiCandidate, new Double3(1, 0, 0));
							var rotationMatrixCombined = rotationMatrixTheta * rotationMatrixPhi;

							//Calculated direction
							Double3 cameraDirection = new Double3(rotationMatrixCombined.TransformCoordinate(zPointingVector));
							// This value is overwritten on every candidate. The chosen direction
							// is written again after the search.
							ViewModel.Selection.CameraDirection = cameraDirection;

							// Calculated position
							Double3 deltaPosition = new Double3(
								-rotationMatrixTheta.TransformCoordinate(zPointingVector).X,
								0,
								-rotationMatrixTheta.TransformCoordinate(zPointingVector).Z
							) * currentDistance;
							if (ViewModel.Selection.TargetPosition == null) return; // Should not happen, just to make compiler happy
							var position = ViewModel.Selection.TargetPosition.Value + deltaPosition;
							// The height is taken from the 2D target's 3D position, not from the
							// target point, so the camera stays at that level.
							position.Y = ViewModel.Get3DPosition(ViewModel.Selection.Target2D.Value).Y;

							// A candidate whose position cannot be set on the map is skipped
							// without casting a ray.
							var didTeleport = ViewModel.TrySetMapPosition(ViewModel.Get2DPosition(position));

							if (didTeleport) {
								CubeView.SetPosition(position);
								var taskCompletionSource = new TaskCompletionSource<Tuple<int, Double3>>();
								// The ray reaches twice the distance but never less than 2.
								// Distance 3 gives 6, and distance 0.5 gives 2. The result arrives
								// through the TaskCompletionSource as the hit element ID and its
								// surface normal.
								CubeView.GetElementFromRay(cameraDirection, Math.Max(2f * (float)currentDistance, 2f), taskCompletionSource);

								var (elementID, normal) = await taskCompletionSource.Task;

								if (elementID == ViewModel.Selection.ElementID) {

									// Any stops at the first region whose AddPoint accepts the
									// (theta, phi) sample, so each sample joins at most one
									// region. If no region accepts it, the sample starts a new
									// region.
									bool foundFittingRegion = admissibleViewRegions.Any(region => region.AddPoint(new Double2(thetaCandidate, phiCandidate), normal));

									if (!foundFittingRegion) {
										admissibleViewRegions.Add(new ViewRegion(currentDistance, dPhi, dTheta, new Double2(thetaCandidate, phiCandidate), normal));
									}

									// As soon as any region is acceptable, this break and the one
									// below leave both angle loops for this distance.
									acceptableRegionFound = admissibleViewRegions.Any(x => x.IsAcceptable());

									if (acceptableRegionFound) {
										break;
									}
								}
							}
						}

						if (acceptableRegionFound) {
							break;
						}
					}

					if (admissibleViewRegions.Count != 0) {
						// Sorts the regions by QuasiArea in descending order, so First() is the
						// largest region at this distance.
						admissibleViewRegions.Sort(delegate (ViewRegion x, ViewRegion y) {
							return y.QuasiArea().CompareTo(x.QuasiArea());
						});

						// The comparison is strict, so when two distances tie, the earlier and
						// farther one is kept.
						if (bestViewRegion == null || admissibleViewRegions.First().QuasiArea() > bestViewRegion.QuasiArea()) {
							bestViewRegion = admissibleViewRegions.First();
						}

						if (bestViewRegion != null && bestViewRegion.IsAcceptable()) break;
					}
				}

				if (bestViewRegion != null) {

					// Takes the centre of the best region's angle bounds. NearestMeasuredPoint
					// then snaps it to a sample, where X is theta and Y is phi, as stored by
					// AddPoint.
					var theta = (bestViewRegion.UpperBoundTheta + bestViewRegion.LowerBoundTheta) * 0.5;
					var phi = (bestViewRegion.UpperBoundPhi + bestViewRegion.LowerBoundPhi) * 0.5;

					var measurement = bestViewRegion.NearestMeasuredPoint(new Double2(theta, phi));

					var rotationMatrixTheta = Double4x4.CreateAxisRotation(measurement.X, new Double3(0, 1, 0));
					var rotationMatrixPhi = Double4x4.CreateAxisRotation(measurement.Y, new Double3(1, 0, 0));
					var rotationMatrixCombined = rotationMatrixTheta * rotationMatrixPhi;

					//Calculated direction
					Double3 cameraDirection = new Double3(rotationMatrixCombined.TransformCoordinate(zPointingVector));
					ViewModel.Selection.CameraDirection = cameraDirection;

					// Calculated position
					Double3 deltaPosition = new Double3(
						-rotationMatrixTheta.TransformCoordinate(zPointingVector).X,
						0,
						-rotationMatrixTheta.TransformCoordinate(zPointingVector).Z
					) * bestViewRegion.Distance;
					if (ViewModel.Selection.TargetPosition == null) return; // Should not happen, just to make compiler happy
					var position = ViewModel.Selection.TargetPosition.Value + deltaPosition;
					position.Y = ViewModel.Get3DPosition(ViewModel.Selection.Target2D.Value).Y;

					ViewModel.TrySetMapPosition(ViewModel.Get2DPosition(position));

					CubeView.SetPosition(position);
					CubeView.CameraDirection = cameraDirection;

					// Clearing this flag ends the pending camera calculation. The fallback path
					// below clears it as well.
					CalculateOptimalCameraDirectionAndPositionTo3DElement = false;
					CubeView.SelectedID = ViewModel.Selection.ElementID;
					TileViewShowSpot(ResourceManager.Type.Spot3D);

					TileView.AnimateTo(new MapPosition(ViewModel.Get2DPosition(position), TileView.ZoomLevel));
					// Acts as a tap at the view's centre and then selects the element, so the same
					// selection handling as a real tap runs.
					CubeView_Tapped(CubeView, new Point(CubeView.Width / 2, CubeView.Height / 2));
					CubeView_ElementSelected(CubeView, ViewModel.Selection.ElementID);
					CubeView.IncludeOnDisplayInContext();
					CubeView.RequestRefresh(true);
					return;
				}

				// No angle at any distance hit the element. The camera is placed at the 2D
				// target's 3D position and keeps its current direction.
				CubeView.SetPosition(ViewModel.Get3DPosition(ViewModel.Selection.Target2D.Value));
				ViewModel.TrySetMapPosition(ViewModel.Selection.Target2D.Value);
				TileViewShowSpot(ResourceManager.Type.Spot3D);
				TileView.AnimateTo(new MapPosition(ViewModel.Selection.Target2D.Value, TileView.ZoomLevel));
			}

			// This is reached after the fallback and also when the selection has no 3D or 2D
			// target.
			CubeView.IncludeOnDisplayInContext();
			CubeView.RequestRefresh(true);
			ElementFilter.SetMarked(ViewModel.Selection.ElementID);

			CalculateOptimalCameraDirectionAndPositionTo3DElement = false;
		}

		private void Filter3DButton_OnButtonClicked(object sender, EventArgs e) {
			// When no filter exists yet, the popup opens with base filter 0 and no filter ID list.
			int baseFilterId = ElementFilter?.BaseFilterID ?? 0;
			var filterIds = ElementFilter?.FilterIDs.ToList();

			var filter3DPage = new Filter3DPage(ViewModel.FreeModelData, PropertyFilters, baseFilterId, filterIds);
			filter3DPage.Closed += Filter3DPage_Closed;
			Device.BeginInvokeOnMainThread(() => {
				Navigation.PushPopupAsyncFixed(filter3DPage);
			});
		}

		/// <summary>
		/// Detaches itself first, so a popup that is opened again does not call this handler twice.
		/// A null result leaves every filter unchanged.
		/// </summary>
		private void Filter3DPage_Closed(object sender, Filter3DResult result) {
			(sender as Filter3DPage).Closed -= Filter3DPage_Closed;

			if (result == null) return;

			// The new filters are applied with reset, which also clears the peeled rooms and
			// colours in the selection.
			CloseCallout3D(true);
			ViewModel.BaseFilterID = result.BaseFilterID;
			ViewModel.ViewFilterIDs = result.FilterIDs;
			PropertyFilters = result.PropertyFilters;
			UpdateElementFilter(true, ViewModel.BaseFilterID, ViewModel.ViewFilterIDs);
		}

		/// <summary>
		/// The alert is awaited, so the 3D view only closes after the user dismisses it.
		/// </summary>
		private void ViewModel_LoadFreeViewerFailed(object sender, EventArgs e) {
			Device.BeginInvokeOnMainThread(async () => {
				await DisplayAlert(L.T("Download failed"), L.T("An error occurred while downloading drawing models. Please try again."), L.T("OK"));
				Close3D();
			});
		}

		/// <summary>
		/// Null-conditional calls let this run when TileView or SiteWalkNavigatorView has not been
		/// created. The measurement stops only if one is running.
		/// </summary>
		private void Close3D () {
			TileView?.HideSpot(ResourceManager.Type.Spot3D);
			TileView?.HideTexturedMesh(ResourceManager.Type.Spot3D);
			ViewModel.ShowingSecondaryView = false;
			ViewModel.ShowingFullScreen = false;

			SiteWalkNavigatorView?.CloseView();
			UpdateSecondaryLayout();

			if (ViewModel.IsMeasuring) StopMeasuring();

			CloseCallout3D(true);
			ViewModel.UpdateVisibility();
		}

		/// <summary>
		/// Subscribes page handlers to every model lifecycle event of a new handler. The handler is
		/// given this page through Page.
		/// </summary>
		private void SetupFreeViewerHandler() {
			FreeViewerHandler = new FreeViewerHandler {
				Page = this
			};

			FreeViewerHandler.ModelReady += OnModelReady;
			FreeViewerHandler.ModelUpdateAvailable += OnModelUpdateAvailable;
			FreeViewerHandler.DownloadAlertAppearing += OnDownloadAlertAppearing;
			FreeViewerHandler.DownloadClosed += OnDownloadClosed;
			FreeViewerHandler.DownloadSucceeded += OnDownloadSucceeded;
			FreeViewerHandler.DownloadDeclined += OnDownloadDeclined;
			FreeViewerHandler.WillUpdateModel += OnWillUpdateModel;
		}

		/// <summary>
		/// Empties the 3D scene as soon as the download alert appears.
		/// </summary>
		private void OnDownloadAlertAppearing(object sender, EventArgs args) {
			ClearSceneData();
		}

		private void OnDownloadClosed (object sender, EventArgs args) {
			Close3D();
			HasRequested3DModelUpdate = false;
		}

		/// <summary>
		/// Reloads the model with true, but only when the 3D view is still open.
		/// </summary>
		private void OnDownloadSucceeded(object sender, EventArgs args) {
			if (ViewModel.ShowingSecondaryView) ViewModel.LoadFreeViewer(true);
			HasRequested3DModelUpdate = false;
		}

		private void OnDownloadDeclined(object sender, EventArgs args) {
			Close3D();
			HasRequested3DModelUpdate = false;
		}

		/// <summary>
		/// The scene is cleared only when a model is loaded. The flag is set in every case and is
		/// cleared again by the download closed, succeeded or declined handlers.
		/// </summary>
		private void OnWillUpdateModel(object sender, EventArgs args) {
			if (ViewModel.FreeModelData != null) {
				ClearSceneData();
			}

			HasRequested3DModelUpdate = true;
		}

		private void OnModelReady(object sender, EventArgs args) {
			ViewModel.LoadFreeViewer(false);
			TileViewShowSpot(ResourceManager.Type.Spot3D);
		}

		/// <summary>
		/// When another page is in front, the popup is deferred by setting HasPendingUpdatePopup
		/// instead of being shown.
		/// </summary>
		private void OnModelUpdateAvailable(object sender, EventArgs e) {
			if (CalbedexUtil.GetCurrentPage() != this) {
				HasPendingUpdatePopup = true;
				return;
			}

			ShowUpdateModelPopup();
		}

		/// <summary>
		/// Shows nothing when the 3D view is closed. Choosing Update calls the handler's
		/// UpdateFreeViewerModel.
		/// </summary>
		private void ShowUpdateModelPopup() {
			if (!ViewModel.ShowingSecondaryView) return;

			Device.BeginInvokeOnMainThread(() => {
				DependencyServiceFactory.AppUtils.DisplayAlert(L.T("Update available"), L.T("Do you want to download the updated model?"),
					new AlertButton(L.T("Later"), AlertButton.Type.Cancel),
					new AlertButton(L.T("Update"), AlertButton.Type.OK, FreeViewerHandler.UpdateFreeViewerModel)
				);
			});
		}

		/// <summary>
		/// Replaces the scene with an empty node list and BuildingID -1 instead of releasing the
		/// viewer.
		/// </summary>
		private void ClearSceneData() {
			var loadedModelData = new Common.BimEngine.Loader.LoadedModelData() {
				Nodes = new List<SlimNode>(),
				BuildingID = -1
			};
			CubeView.SetScene(loadedModelData);
		}

		/// <summary>
		/// Clears the current scene and building, then reloads the model only when the 3D view is
		/// open.
		/// </summary>
		private void Refresh3DViewer() {
			Clear3DView();
			if (ViewModel.ShowingSecondaryView) ViewModel.LoadFreeViewer(true);
		}

		private void Clear3DView() {
			// Stop any 3D measuring if happening
			StopMeasuring();

			//Stop cutting in 3D
			ViewModel.IsCutting = false;
			// Called with IsCutting already false, which turns cutting at the selection off in the
			// viewer.
			CubeView.CutAtSelection(ViewModel.IsCutting);

			// Close 3D callout if opened
			CloseCallout3D(true);

			ClearSceneData();
			ViewModel.ResetLoadedBuilding();
		}

		/// <summary>
		/// Does nothing until both the viewer and the model data exist. The ElementFilter is
		/// created lazily on the first call. Null IDs fall back to the filter's current base and
		/// list.
		/// </summary>
		private void UpdateElementFilter(bool reset, int? baseFilterID = null, List<int> filterIDs = null) {
			if (CubeView == null || ViewModel.FreeModelData == null) {
				return;
			}

			if (ElementFilter == null) {
				ElementFilter = new ElementFilter(CubeView.engine);
			}
			if (reset) {
				// Clear the rooms in the room selector as the filter is reset
				ViewModel.Selection.PeeledColors?.Clear();
				ViewModel.Selection.PeeledUniqueIDs?.Clear();
			}

			baseFilterID = baseFilterID ?? ElementFilter.BaseFilterID;
			filterIDs = filterIDs ?? ElementFilter.FilterIDs;
			
			var propertyFilterDescriptors = ElementFilter.GetFilterDescriptorsForProperties(PropertyFilters);

			int count = 0;
			try {
				// ApplyFilters returns the number of elements left visible, and a count of zero
				// sets HasNoVisible3DElements.
				count = ElementFilter.ApplyFilters(reset, baseFilterID.Value, filterIDs, ViewModel.FreeModelData,
					ProjectCache.Instance.Bim.Site?.ElementIDProperty ?? "", propertyFilterDescriptors);
			}
			catch (NotSupportedException e) {
				// Reports the filter inputs and then rethrows, so the exception still reaches the
				// caller.
				CrashReporting.ReportError(e, 
					$"BaseFilterID: {baseFilterID}", 
					$"FilterIDs: {string.Join(",", filterIDs)}",
					$"ElementIDProperty: {ProjectCache.Instance.Bim.Site?.ElementIDProperty}",
					$"PropertyFilterDescriptors: {string.Join(",", propertyFilterDescriptors)}"
					);
				throw;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException) {
				// We should have guarded against this
				ReportCubeViewFilesError(e);
				throw;
			}
			
			ViewModel.HasNoVisible3DElements = count == 0;
			CubeView.RequestRefresh(true);
			// The badge counts each property filter, one for a positive base filter, and each view
			// filter ID. For example, 2 property filters, base 5 and 3 IDs give 6, while a total
			// of 0 sets the badge to null.
			int totalFilterCount = (PropertyFilters?.Count ?? 0) + (baseFilterID > 0 ? 1 : 0) + (filterIDs?.Count ?? 0);
			ViewModel.Filter3DCount = totalFilterCount == 0 ? null : totalFilterCount.ToString();
		}

		/// <summary>
		/// Only resets the stored values. The viewer changes once UpdateElementFilter is run with
		/// them.
		/// </summary>
		private void ResetElementFilter() {
			ViewModel.BaseFilterID = 0;
			ViewModel.ViewFilterIDs = new List<int>();
			PropertyFilters = new List<Property3DFilter>();
		}

		/// <summary>
		/// Returns true when the sheet would be empty, and in that case no sheet is created.
		/// Returns false after building the sheet and attaching its four event handlers.
		/// </summary>
		private bool CreateBottomSheet2D(Double2 tapPosition, bool canCreateRegistrations) {
			var (registrationItems, zoneAndRoomItems, drawingLinkItems, plannedItems, gisGroupItems) = ViewModel.GetCalloutListItems(tapPosition, TileView);
			RegistrationMode mode = ViewModel.RegistrationMode;

			// Site walk capture is offered only when the selection is a valid site walk location.
			// Otherwise the sheet opens with no registration mode.
			if (mode == RegistrationMode.CaptureSiteWalk && !SiteWalkLocationUtilities.ValidLocationForSiteWalk(ViewModel.Selection, out _)) {
				mode = RegistrationMode.None;
			}

			// Initial check whether the sheet will be empty
			var config = new BottomSheetDrawingConfiguration {
				Selection = ViewModel.Selection,
				Mode = ViewModel.Mode,
				IsSoldUnitProject = ViewModel.IsSoldUnitProject,
				AllowFullscreen = true,
				CloseOnBackgroundClicked = false,
				RegistrationItems = registrationItems,
				ZoneAndRoomItems = zoneAndRoomItems,
				GisGroupItems = gisGroupItems,
				DrawingLinkItems = drawingLinkItems,
				PlannedItems = plannedItems,
				Show3DButton = ViewModel.Show3DButton,
				Open3DCommand = ViewModel.Open3DCommand,
				RegistrationMode = mode,
				CanCreateRegistrations = canCreateRegistrations,
				SelectLocationCommand = new ClickCommand(LocationSelectedHandler),
				AccountForSafeAreaInset = ViewModel.IsModal
			};

			if (config.BottomSheetIsEmpty) return true;

			// The punchlist template name is looked up only for punchlist projects and stays null
			// if the task configuration or template is missing.
			if (ViewModel.CurrentProject.IsFieldPunchlist) {
				var templateId = ViewModel.CurrentProject.PunchlistTaskTemplateTypeID;
				config.PunchlistTaskTemplateName = ProjectCache.Instance.TaskConfiguration?.GetTemplate(templateId)?.Name;
			}

			BottomSheet2D = new BottomSheetDrawing(ViewModel.ProjectID, config) {
				ContainerHeight = MainGrid.Height
			};
			BottomSheet2D.ItemSelected += BottomSheet2D_ItemSelected;
			BottomSheet2D.CreateRegistration += BottomSheet2D_CreateRegistration;
			BottomSheet2D.Disappearing += BottomSheet2D_OnDisappearing;
			BottomSheet2D.Disappeared += BottomSheet2D_OnDisappeared;
			return false;

		}

		private void BottomSheet2D_CreateRegistration(object sender, (RegistrationMode, NewRegistrationInformation) args) {
			// The selection is captured before the screenshots are taken. The screenshot bytes are
			// copied into it only if the zone check passes.
			BimSelection bimSelection = ViewModel.ShowingMap ? ViewModel.Selection.GetMapBimSelectionForRegistration() : ViewModel.Selection.Get2DBimSelectionForRegistration();

			TakeScreenshots(() => {
				Device.BeginInvokeOnMainThread(async () => {
					bool isOnValidZone;

					// Sold-unit projects check whether issue submissions are active. Other
					// projects check the required zone.
					if (ViewModel.CurrentProject.IsSoldUnitProject) {
						isOnValidZone = await RegistrationUtilities.CheckIfSoldUnitIssueSubmissionsActive();
					}
					else {
						isOnValidZone = await IsOnRequiredZone();
					}

					if (isOnValidZone) {
						bimSelection.TileViewScreenshotBytes = ViewModel.Selection.TileViewScreenshotBytes;
						var newRegistrationPage = await RegistrationUtilities.GetNewRegistrationPage(args.Item1, args.Item2, bimSelection);
						var linkedChecklistPage = await CheckForLinkedChecklistPage(newRegistrationPage);

						// A page opens only when a linked checklist page comes back. The sheet is
						// closed in every case.
						if (linkedChecklistPage != null) {
							((IComposePage)linkedChecklistPage).RegistrationSentCallback = RegistrationSent;
							await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(linkedChecklistPage));
						}
					}

					await CloseBottomSheet2D();
				});
			});
		}

		/// <summary>
		/// Does nothing if the selection is outside the required zone. Otherwise it raises
		/// LocationSelected with a map or 2D selection, matching the current view.
		/// </summary>
		private void LocationSelectedHandler() {
			TakeScreenshots(() => {
				Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => {

					var isOnRequiredZone = await IsOnRequiredZone();

					if (!isOnRequiredZone) {
						return;
					}

					var bimSelection = ViewModel.ShowingMap ? ViewModel.Selection.GetMapBimSelectionForRegistration() : ViewModel.Selection.Get2DBimSelectionForRegistration();
					LocationSelected?.Invoke(this, bimSelection);
				});
			});
		}

		/// <summary>
		/// Closes the sheet before any navigation. Drawing links push a new drawing selection, and
		/// every other item goes to DrawingUtilities.
		/// </summary>
		private async void BottomSheet2D_ItemSelected(object sender, DrawingCalloutItem item) {
			await CloseBottomSheet2D();

			if (item is DrawingLinkDrawingCalloutItem drawingLinkCalloutItem) {
				await ViewModel.PushDrawingLinkSelection(drawingLinkCalloutItem.DrawingLink);
			} else {
				bool isHandled = DrawingUtilities.NavigateFromCalloutItem(this, item, ViewModel.Mode, ViewModel.Selection);

				if (!isHandled) {
					await CloseBottomSheet2D();
				}

				if (item is TaskDrawingCalloutItem) {
					// Records whether the task navigation was handled, for the page's return from
					// the report page.
					ViewModel.IsComingBackFromReportPage = isHandled;
				}

				if (item is GisDrawingCalloutItem) {
					DeselectGisGroups();
					TileView?.RequestRefresh();
				}
			}
		}

		private void BottomSheet2D_OnDisappearing(object sender, EventArgs args) {
			DeselectAndHideSpot();
		}

		private void BottomSheet2D_OnDisappeared(object sender, EventArgs args) {
			DisposeBottomSheet2D();
		}

		/// <summary>
		/// The spot hidden depends on the selection mode, with the start-location spot used for
		/// end-location selection.
		/// </summary>
		private void DeselectAndHideSpot() {
			ViewModel.DeselectRoom();
			ViewModel.DeselectZones();

			TileView?.RequestRefresh();
			TileView?.HideSpot(ViewModel.SelectionMode == Field.ViewModels.SelectionMode.EndLocation ? ResourceManager.Type.SpotStartLocation : ResourceManager.Type.SpotSelection);
		}

		/// <summary>
		/// Unsubscribes and drops the sheet only once it reports DisposeReady. Before that, the
		/// reference and its handlers remain.
		/// </summary>
		private void DisposeBottomSheet2D() {
			if (BottomSheet2D != null && BottomSheet2D.DisposeReady) {
				BottomSheet2D.ItemSelected -= BottomSheet2D_ItemSelected;
				BottomSheet2D.CreateRegistration -= BottomSheet2D_CreateRegistration;
				BottomSheet2D.Disappearing -= BottomSheet2D_OnDisappearing;
				BottomSheet2D.Disappeared -= BottomSheet2D_OnDisappeared;
				BottomSheet2D = null;
			}
		}

		/// <summary>
		/// Pops the layout when no sheet is tracked or the tracked sheet is ready to dispose.
		/// </summary>
		private async Task CloseBottomSheet2D() {
			// Conditional since the bottom sheet might have been closed by default when tapping the back button
			if (BottomSheet2D == null || BottomSheet2D.DisposeReady) {
				await DrawingBottomSheetLayout.Pop();
			}
		}

		private void BottomSheetMaps_OnItemTapped(object arg) {
			// The argument must be a MapTypeItem, or the cast throws.
			MapTypeItem selectedMapTypeItem = (MapTypeItem)arg;
			var newBimSelection = BimSelection.CreateMap();

			// save last center and zoom
			newBimSelection.Center = TileView.Center;
			newBimSelection.ZoomLevel = TileView.ZoomLevel;
			newBimSelection.SelectedMapTypeItem = selectedMapTypeItem;

			// The old coordinate is read before the selection is replaced, so the new map can be
			// moved back to it.
			var latlon = ViewModel.Selection.LatitudeLongitude;

			// switch to new map
			ViewModel.Selection = newBimSelection;

			if (ViewModel.TrySetMapPosition(latlon)) {
				// The selection spot is shown again only when a sheet is open or the page mode is
				// not the default.
				if (BottomSheet2D != null || ViewModel.Mode != default(Mode)) {
					if (ViewModel.Selection.LatitudeLongitude != null) {
						TileView.ShowSpot(ViewModel.Selection.LatitudeLongitude.Value, ResourceManager.Type.SpotSelection);
					}
				}
			}

			//If showing GIS - re-render GIS-data
			if (ViewModel.ShowingMap && TileView?.GisLayers?.Any() == true) {
				TileView.DrawGisLayers();
			}
		}
	}
}
