/*
 * Runs a drawing page's 3D element callout, its registration overlays, 360 photo capture,
 * screenshots and its more-menu. Selecting an element builds a callout whose buttons lead to peel,
 * cut, measure, element info and new-registration flows. CloseCallout3D removes the callout on the
 * main thread and clears the selection. A new registration first captures the 2D tile view and,
 * when shown, the 3D cube view; a queued continuation runs only once every needed image has
 * arrived, using screenShotQueue and the Selection's screenshot byte fields. Signs and site-walk
 * lines on the tile view are rebuilt whenever the view model reports changed registrations.
 */
using BimServer_Xamarin_Api.Models;
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Service;
using Common.Services;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models.Property;
using Calbedex.Graphics.Rendering;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.UtilityVariables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Field.ViewModels;
using Calbedex.GIS;
using Common.Notify;
using Common.Models.Responses;
using Xamarin.Essentials;
using Calbedex.Map;
using MR.Gestures;
using Task = System.Threading.Tasks.Task;

namespace Field.Views {
	public partial class DrawingPage {
		private void BottomSheetMaps_GisLayerSelectionChanged (List<GisLayerData> gisLayers) {
			// Finds the first layer in the new selection whose ID is not among the current
			// view-model layers, which is a newly added layer. For example, old {1,2} and new
			// {1,2,3} zoom to layer 3. If layers were only removed or the list is unchanged, the
			// result is null and the camera stays put.
			var cameraZoomLayer = gisLayers.FirstOrDefault(layer => ViewModel.GisLayers.All(oldLayer => oldLayer.ID != layer.ID));
			if (cameraZoomLayer != null) {
				TileView.AnimateTo(new MapPosition(cameraZoomLayer.BoundingBox.Center, TileView.GetFittingZoomLevelForBoundingBox(cameraZoomLayer.BoundingBox)));
			}
			// Assigned only after the comparison above, because that comparison needs the old
			// list.
			ViewModel.GisLayers = gisLayers;
		}

		private void BottomSheetMaps_OnMapLayerCategoryChanged (Field.Controls.BottomSheetMaps.MapLayerTypeCategoryButtonType type) {
			ViewModel.SelectedMapLayerTypeCategory = type;
		}

		private void BottomSheetMaps_OnDisappeared (object sender, EventArgs args) {
			DisposeBottomSheetMaps();
		}

		/// <summary>
		/// Unhooks Disappeared before dropping the reference, so a later disappearance does not
		/// reach this page. Does nothing when the sheet is already null.
		/// </summary>
		private void DisposeBottomSheetMaps () {
			if (BottomSheetMaps != null) {
				BottomSheetMaps.Disappeared -= BottomSheetMaps_OnDisappeared;
				BottomSheetMaps = null;
			}
		}

		private void CreateCallout3D () {
			// The primary button's text depends on the mode. Location selection gets Choose,
			// punchlist projects get Create with the template name, and everything else gets New.
			// New becomes Create when view-location mode yields a registration type and creation
			// is allowed.
			addedFileStoreCalloutButton = false;
			Callout3D = new DrawingCallout {
				UsePhantomLabel = true,
				PrimaryButtonCommand = new ClickCommand(Callout3D_PrimaryClicked),
				TitleCommand = new ClickCommand(Callout3D_TitleClicked),
				TitleIconCommand = new ClickCommand(Callout3D_InfoClicked),
				IsVisible = false
			};

			if (ViewModel.Mode == ViewModels.Mode.SelectLocation) {
				Callout3D.PrimaryButtonText = L.T("Choose");
				Callout3D.PrimaryButtonIcon = "Checkmark.png";
			} else if (ViewModel.CurrentProject.IsFieldPunchlist) {
				var templateTypeID = ViewModel.CurrentProject.PunchlistTaskTemplateTypeID;
				Callout3D.PrimaryButtonDetailText = ProjectCache.Instance.TaskConfiguration?.GetTemplate(templateTypeID)?.Name;
				Callout3D.PrimaryButtonText = L.T("Create");
			} else {
				Callout3D.PrimaryButtonText = L.T("New");
				Callout3D.PrimaryButtonIcon = "Plus.png";

				if (ViewModel.Mode == ViewModels.Mode.ViewLocation) {
					var is3D = ViewModel.Selection.LocationType == LocationType.Element3D || ViewModel.Selection.LocationType == LocationType.ElementGroup3D;
					// Capture site-walk mode is looked up as None. Element3D and ElementGroup3D
					// selections count as 3D.
					var result = RegistrationUtilities.GetNewRegistrationType(ViewModel.RegistrationMode == RegistrationMode.CaptureSiteWalk ? RegistrationMode.None : ViewModel.RegistrationMode, is3D);

					Callout3D.PrimaryButtonDetailText = result.Name;

					if (result.Type != RegistrationType.None && RegistrationUtilities.CanCreateRegistrations()) {
						Callout3D.PrimaryButtonText = L.T("Create");
						Callout3D.PrimaryButtonIcon = null;
					}
				}
			}

			// Peel is always offered. Measure is offered only when not cutting, and cut only when
			// not measuring, so an active tool never shows the other.
			Callout3D.Add(new DrawingCalloutButton {
				Click = Callout3D_PeelClicked,
				Image = "CubeRemove.png"
			});

			if (!ViewModel.IsCutting) {
				Callout3D.Add(new DrawingCalloutButton {
					Click = Callout3D_MeasureClicked,
					Image = "LaserMeasureTool.png"
				});
			}

			if (!ViewModel.IsMeasuring) {
				Callout3D.Add(new DrawingCalloutButton {
					Click = Callout3D_CutClicked,
					Image = "Cut.png"
				});
			}

			// Moves the callout 20 units down when a navigation bar is visible outside full
			// screen.
			if (NavigationPage.GetHasNavigationBar(this) && !ViewModel.ShowingFullScreen) {
				Callout3D.FrameMargin.Top += 20d;
			}

			// In full screen the primary button is hidden whatever the mode or permission.
			Callout3D.ShowPrimaryButton = (ViewModel.CanCreateRegistrations || ViewModel.Mode == ViewModels.Mode.SelectLocation) && !ViewModel.ShowingFullScreen;

			// Placed in cell 0,0 of PageGrid; CloseCallout3D removes it from there.
			PageGrid.Children.Add(Callout3D, 0, 0);
		}

		private void Callout3D_PrimaryClicked () {
			// Screenshots come first so the selection built for the registration carries the
			// captured images. The continuation is started by a screenshot event, so its UI work
			// is sent to the main thread.
			TakeScreenshots(() => {
				var selection = ViewModel.Selection.Get3DBimSelectionForRegistration();

				Device.BeginInvokeOnMainThread(async () => {
					if (ViewModel.Mode == ViewModels.Mode.SelectLocation) {
						LocationSelected?.Invoke(this, selection);
					} else {
						Analytics.TrackEvent("Registration", "New", "Callout3D");

						var newRegistrationPage = await RegistrationUtilities.GetNewRegistrationPage(ViewModel.RegistrationMode, selection);
						var checklistPage = await CheckForLinkedChecklistPage(newRegistrationPage);

						// When no checklist page is returned, nothing is pushed, but the callout
						// is still closed below.
						if (checklistPage != null) {
							((IComposePage)checklistPage).RegistrationSentCallback = RegistrationSent;
							await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(checklistPage));
						}
					}

					CloseCallout3D(true);
				});
			});
		}

		private async void Callout3D_TitleClicked () {
			var page = new Element3DLandingPage(ViewModel.Selection.BuildingBaseID, ViewModel.Selection.ElementUniqueID,
				ViewModel.Selection.ElementName,
				ViewModel.Mode != ViewModels.Mode.SelectLocation && !(ViewModel.Mode == ViewModels.Mode.ViewLocation),
				false, ViewModel.Selection.ElementID, ViewModel.FreeModelData?.ElementsDirName, PropertyFilters);
			// The Popped handler unsubscribes itself and passes on whether the landing page
			// changed the property filters.
			page.Popped += Element3DLandingPage_Popped;
			await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
		}

		private void Element3DLandingPage_Popped (object sender, EventArgs e) {
			var page = (Element3DLandingPage)sender;
			page.Popped -= Element3DLandingPage_Popped;
			UpdateElementFilter(page.HasChangedFilters);
		}
		private async void Callout3D_InfoClicked () {
			var page = new Field.Views.Popups.ElementInfoPage(Views.Popups.ElementInfoType.Element3D, ViewModel.Selection, ViewModel.FreeModelData?.ElementsDirName, PropertyFilters);
			page.Popped += ElementInfoPage_Popped;
			await Navigation.PushPopupAsyncFixed(page);
		}

		/// <summary>
		/// Same pattern as the landing page: detach, then apply any filter change made in the info
		/// popup.
		/// </summary>
		private void ElementInfoPage_Popped (object sender, EventArgs e) {
			var page = (Field.Views.Popups.ElementInfoPage)sender;
			page.Popped -= ElementInfoPage_Popped;
			UpdateElementFilter(page.HasChangedFilters);
		}

		/// <summary>
		/// Adds the selected element to the peeled set and redraws the cube view. Closing the
		/// callout also deselects the element.
		/// </summary>
		private void Callout3D_PeelClicked () {
			ViewModel.Selection.AddElementToPeeling();
			UpdateCubeView();
			CloseCallout3D();
		}

		private void Callout3D_CutClicked () {
			// The flag is set before being passed, so the cube view enters cutting at the current
			// selection.
			ViewModel.IsCutting = true;
			CubeView.CutAtSelection(ViewModel.IsCutting);
			CloseCallout3D();
		}

		/// <summary>
		/// Unlike peel and cut, measuring leaves the callout open.
		/// </summary>
		private void Callout3D_MeasureClicked () {
			SetupMeasureUI();
			StartMeasuring(ViewModel.DefaultMeasuringMode);
		}

		private void ViewModel_RemoveCutGizmo (object sender, EventArgs e) {
			CubeView.CutAtSelection(ViewModel.IsCutting);
		}

		private void CloseCallout3D (bool refresh = true) {
			// All teardown runs on the main thread. Callout3D is nulled after Close so that later
			// null checks see no callout. refresh is passed on to the cube view's deselection.
			Device.BeginInvokeOnMainThread(() => {
				if (Callout3D != null) {
					PageGrid.Children.Remove(Callout3D);
				}

				Callout3D?.Close();
				Callout3D = null;

				SetCalloutSpot(ref CalloutSpot3D, false, null, 0d);
				DeselectElement(refresh);
			});
		}

		/// <summary>
		/// ElementID 0 and a null unique ID mark "no element selected". SetMarked(0) clears the
		/// marked element in the filter.
		/// </summary>
		private void DeselectElement (bool refresh) {
			if (ViewModel.Selection != null) {
				ViewModel.Selection.ElementID = 0;
				ViewModel.Selection.ElementUniqueID = null;
			}
			ElementFilter?.SetMarked(0);
			CubeView?.DeselectElement(refresh);
		}

		private void Loader_BuildingUpdated (object sender, int buildingBaseId) {
			// Ignores updates this page requested itself and updates for other buildings.
			// Otherwise it clears the scene data and flags that the building changed in another
			// view.
			if (HasRequested3DModelUpdate || ViewModel.Selection?.BuildingBaseID != buildingBaseId) {
				return;
			}

			ClearSceneData();
			HasUpdatedBuildingInAnotherView = true;
		}
		private void UpdateRegistrations () {
			// Does nothing until the tile view exists.
			if (TileView == null) {
				return;
			}

			var (originalLinkType, _, _) = FieldChecklistUtilities.GetLocationLinkType(ViewModel.RegistrationManager.ChecklistFilter);

			// Site-walk mode shows lines and clears signs; other modes do the reverse, so the tile
			// view holds only one overlay kind at a time.
			if (ViewModel.RegistrationMode == RegistrationMode.CaptureSiteWalk) {
				var lines = ViewModel.CanShowSiteWalkRegistrations
					? ViewModel.GetSiteWalkRegistrationItems()
					: new List<CaptureSiteWalkLineResult>();
				TileView.SetSiteWalkLines(lines);
				TileView.SetTextSigns(new List<(string text, RalsaRo.Geometry2D.Double2 position, uint color, uint borderColor)>());
			} else {
				// Signs are computed when registrations may be shown, or when the checklist filter
				// links by room or zone layer; otherwise signs is null.
				var signs = ViewModel.CanShowRegistrations || originalLinkType is LocationLinkTypeEnum.Room or LocationLinkTypeEnum.ZoneLayer ? ViewModel.GetRegistrationItems().Select(x => (x.Text, x.Position, x.Color, x.BorderColor)).ToList() : null;
				// Computed signs are shown, including those for a room or zone link. If none were
				// computed, an empty list clears them.
				TileView.SetTextSigns(signs ?? new List<(string text, RalsaRo.Geometry2D.Double2 position, uint color, uint borderColor)>());
				TileView.SetSiteWalkLines(new List<CaptureSiteWalkLineResult>());
			}

			// Needed after both branches so the new overlays are drawn.
			TileView.RequestRefresh();
		}

		private async void ViewModel_TaskReplyClicked (object sender, TaskDrawingCalloutItem item) {
			TaskUtilities.PerformTaskAction(ViewModel.ProjectID, this, item.Task, async () => {
				await CloseBottomSheet2D();
			});
		}

		private void ViewModelRegistrationsChanged (object sender, EventArgs e) {
			UpdateRegistrations();
		}

		private async Task<bool> IsOnRequiredZone () {
			// Passes when no zone is required or the selection lies in it. For example,
			// RequiredZone "A" with zones {"B"} shows the alert and returns false.
			if (!string.IsNullOrEmpty(RequiredZone) && !ViewModel.Selection.Zones.Contains(RequiredZone)) {
				var message = string.Format(L.T("You can only create registrations on the zone \"{0}\""), RequiredZone);
				await DisplayAlert(L.T("Invalid location"), message, L.T("OK"));
				return false;
			}
			return true;
		}

		private async void RegistrationSent (RegistrationSentResult result) {
			await CloseBottomSheet2D();

			// Update regs/forms mode
			var changedMode = result.Mode != ViewModel.RegistrationMode;
			// changedMode is taken before the manager and the mode are updated. A full
			// registration reload follows only when the sent result belongs to a different mode.
			ViewModel.RegistrationManager.UpdateAfterRegistrationSent(result);
			ViewModel.RegistrationMode = result.Mode;
			if (changedMode) {
				ViewModel.RegistrationManager.Update();
			}
		}

		private async void ViewModel_CaptureAddClicked (object sender, CaptureDrawingCalloutItem item) {
			// The bottom sheet is closed before the camera flow starts.
			await CloseBottomSheet2D();
			Take360Photo(item);
		}
		/// <summary>
		/// An outbox item is locked so it cannot be changed while the photo is taken. If the action
		/// is not available, nothing happens. The lock is released in Preview360PagePopped. If no
		/// photo is returned, the lock is released here.
		/// </summary>
		private async void Take360Photo (CaptureDrawingCalloutItem item) {
			if (item.IsOutboxItem) {
				// If the outbox does not return the action as available, no photo is taken and no
				// lock is set.
				if (!Outbox<Caching.Synchronization.CaptureAction>.Instance.TryGetActionIfAvailable(item.Guid, out var _)) {
					return;
				}

				Outbox<Caching.Synchronization.CaptureAction>.Instance.LockAction(item.Guid);
			}

			var manager = new Photo360Manager(this);
			var photo = await manager.TakePicture();

			// A cancelled capture pushes no preview page, so Preview360PagePopped will not run and
			// the lock must be released here.
			if (photo == null) {
				if (item.IsOutboxItem) {
					Outbox<Caching.Synchronization.CaptureAction>.Instance.UnlockAction(item.Guid);
				}
				return;
			}

			var page = new Common.Views.Photo360PreviewPage(manager, photo, item);
			page.ConfirmClicked += Preview360PageConfirmClicked;
			page.Popped += Preview360PagePopped;
			await Navigation.PushModalAsyncFixed(page);
		}

		/// <summary>
		/// Adds the photo with its file path and UTC creation time to the callout's item. Popping
		/// the modal then fires Popped, which releases the lock.
		/// </summary>
		private async void Preview360PageConfirmClicked (object sender, Photo360PreviewPageResult result) {
			Analytics.TrackEvent("Capture", "Quick add", CaptureUtilities.ToAnalyticLabel(CaptureTypeEnum.Image360));

			CaptureUtilities.QuickAdd(ViewModel.ProjectID, (CaptureDrawingCalloutItem)result.DataObject, result.Photo.ImageFilePath, result.Photo.CreatedUTC);

			await Navigation.PopModalAsyncFixed();
		}

		private void Preview360PagePopped (object sender, EventArgs e) {
			var page = (Common.Views.Photo360PreviewPage)sender;
			var item = (CaptureDrawingCalloutItem)page.DataObject;
			// Unlocks by Guid without checking IsOutboxItem; a null item passes a null Guid. Both
			// handlers are detached so the page can be released.
			Outbox<Caching.Synchronization.CaptureAction>.Instance.UnlockAction(item?.Guid);
			page.ConfirmClicked -= Preview360PageConfirmClicked;
			page.Popped -= Preview360PagePopped;
		}

		private void TakeScreenshots (Action ready) {
			// Clears both byte fields first, so the handlers below wait for fresh captures, and
			// records the current layout orientation.
			ResetCurrentScreenshot();

			// The queue is locked here and in both screenshot handlers, which dequeue from it.
			lock (screenShotQueue) {
				screenShotQueue.Enqueue(ready);
			}

			// The tile view is captured only outside full screen, and the cube view only when it
			// exists and is shown. This matches the readiness tests in the two handlers.
			if (!ViewModel.ShowingFullScreen) {
				TileView.TakeScreenshot();
			}

			if (CubeView != null && ViewModel.ShowingSecondaryView) {
				CubeView.TakeScreenshot();
			}
		}

		private void TileView_ScreenshotTaken (object sender, byte[] screenshotBytes2D) {
			ViewModel.Selection.TileViewScreenshotBytes = screenshotBytes2D;
			lock (screenShotQueue) {
				// Drains the queue when no cube image is expected or it has already arrived. In
				// split view with the tile image first, cube bytes are still null, so the handler
				// waits for CubeView_ScreenshotTaken.
				if (!ViewModel.ShowingSecondaryView || ViewModel.Selection.CubeViewScreenshotBytes != null) {
					while (screenShotQueue.Count > 0) {
						screenShotQueue.Dequeue().Invoke();
					}
				}
			}
		}

		private void CubeView_ScreenshotTaken (object sender, byte[] screenshotBytes3D) {
			ViewModel.Selection.CubeViewScreenshotBytes = screenshotBytes3D;
			lock (screenShotQueue) {
				// In full screen no tile image is requested, so the cube image alone is enough.
				// Otherwise the queue drains once the tile bytes are present.
				if (ViewModel.Selection.TileViewScreenshotBytes != null || ViewModel.ShowingFullScreen) {
					while (screenShotQueue.Count > 0) {
						screenShotQueue.Dequeue().Invoke();
					}
				}
			}
		}

		private void ResetCurrentScreenshot () {
			ViewModel.Selection.DrawingViewIsHorizontalLayout = IsHorizontalLayout;
			ViewModel.Selection.CubeViewScreenshotBytes = null;
			ViewModel.Selection.TileViewScreenshotBytes = null;
		}

		/// <summary>
		/// Returns at once when the cube view is absent, hidden or showing a site walk. Otherwise
		/// it waits for the disposal event or 500 ms, whichever comes first; a timeout raises no
		/// error.
		/// </summary>
		public async Task DisposeGPUBuffers () {
			if (!CanDisposeGPUBuffers)
				return;

			disposeGPUTcs = new();
			CubeView.DisposeGPUBuffers();

			await Task.WhenAny(disposeGPUTcs.Task, Task.Delay(500));
		}

		private void CubeView_GPUBuffersDisposed (object sender, EventArgs eventArgs) {
			// TrySetResult lets a repeated event pass without throwing once the task is complete.
			disposeGPUTcs.TrySetResult(true);
		}

		public bool CanDisposeGPUBuffers =>
			CubeView != null &&
			ViewModel.ShowingSecondaryView &&
			!ViewModel.IsShowingSiteWalk;

		private async void MoreButton_OnButtonClicked (object sender, EventArgs e) {
			if (ViewModel.Selection == null) {
				return;
			}

			var infoLabel = L.T("Drawing information");
			var prepareOfflineLabel = L.T("Prepare for offline");
			var makeAvailableOffline = L.T("Make available offline");
			var removeFromDevice = L.T("Remove from device");
			// Modes not listed get an empty label, which keeps the update option out of the menu
			// below.
			var updateRegistrationsLabel = ViewModel.RegistrationManager.Mode switch {
				RegistrationMode.Task => ViewModel.IsSoldUnitProject ? L.T("Update issues") : L.T("Update tasks"),
				RegistrationMode.Form => L.T("Update forms"),
				RegistrationMode.InspectionPlan or RegistrationMode.TestPlan => L.T("Update registrations"),
				RegistrationMode.CapturePhotos => L.T("Update photos"),
				_ => "",
			};

			var debugInfoLabel = "Show debug info";
			var showRenderingInstrumentation = ViewModel.ShowInstrumentation ? "Hide instrumentation" : "Show instrumentation";

			// Falls back to the project's file store cache, looked up by the drawing, when the
			// selection has no file.
			var fileStoreFile = ViewModel.Selection.FileStoreFile ?? ProjectCache.Instance.GetFileStoreFileCache(ViewModel.ProjectID).Get(ViewModel.Selection.Drawing);

			// The localized labels are also the identifiers compared with the chosen result, so
			// each option must keep distinct text.
			var options = new List<string>();

			if(!(ViewModel.CurrentProject.IsSoldUnitProject)){
				options.Add(infoLabel);
			}
			// A null selection counts as separate here and as not separate below, so neither
			// offline option appears without a selection.
			if (ViewModel.Mode == ViewModels.Mode.ViewLocation && !(ViewModel.Selection?.IsSeparate ?? true) && (ViewModel.RegistrationMode != RegistrationMode.CapturePhotos) && !(ViewModel.CurrentProject.IsSoldUnitProject)) {
				options.Add(prepareOfflineLabel);
			}
			if ((ViewModel.Selection?.IsSeparate ?? false) && !(ViewModel.CurrentProject.IsSoldUnitProject)) {
				options.Add(Field.ModuleFileStore.Caching.FileOfflineManager.Instance.IsSelected(fileStoreFile) ? removeFromDevice : makeAvailableOffline);
			}
			if (!string.IsNullOrWhiteSpace(updateRegistrationsLabel) && ViewModel.ShowFilterButton) {
				options.Add(updateRegistrationsLabel);
			}
			// Debug options appear only for super admins; the instrumentation toggle also requires
			// Android.
			if (UserData.IsSuperAdmin) {
				options.Add(debugInfoLabel);
				if (Device.RuntimePlatform == Device.Android) {
					options.Add(showRenderingInstrumentation);
				}
			}

			CloseBottomSheet2D();

			var result = await DisplayActionSheet(null, L.T("Cancel"), null, options.ToArray());

			if (result == infoLabel) {
				var areaRevisionID = ViewModel.Selection.Drawing?.ID ?? 0;
				var fileRevisionID = ProjectCache.Instance.Bim.GetAreaFileRevisionID(areaRevisionID);

				if (fileStoreFile != null) {
					await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(new ModuleFileStore.Views.FileInfoPage(fileStoreFile)));
				} else if (fileRevisionID != null) {
					await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(new ModuleFileStore.Views.FileInfoPage(fileRevisionID.Value)));
				} else if (ViewModel.Selection.BimDrawing?.IsDrawing == false) {
					await DisplayAlert(L.T("No info"), L.T("This drawing is autogenerated and no file information is available."), L.T("OK"));
				} else {
					await DisplayAlert(L.T("No info"), L.T("Info for this drawing could not be found."), L.T("OK"));
				}
			} else if (result == prepareOfflineLabel) {
				var offlinePage = new Common.Views.ActivityPopupPage(ViewModel.GetOfflineViewModel());
				offlinePage.Closed += OfflineDownloadClosed;
				await Navigation.PushPopupAsyncFixed(offlinePage);
			} else if (result == makeAvailableOffline && fileStoreFile != null) {
				await ModuleFileStore.Utilities.FileStoreUtilities.MakeAvailableForOffline(fileStoreFile);
			} else if (result == removeFromDevice && fileStoreFile != null) {
				Field.ModuleFileStore.Caching.FileOfflineManager.Instance.Remove(fileStoreFile);
			} else if (result == updateRegistrationsLabel) {
				Analytics.TrackEvent("DrawingPage", "Update registrations", ViewModel.RegistrationModeName);
				ViewModel.RegistrationManager.Update();
			} else if (result == debugInfoLabel) {
				var debugInfo = new List<string> {
					"Rendering with Vulkan: " + IsUsingVulkan,
					"Rendering DC2: " + IsUsingDC2
				};
				var debugString = CalbedexUtil.Join(",\n", debugInfo);
				await DisplayAlert("Debug info", debugString, "OK");
			} else if (result == showRenderingInstrumentation) {
				ViewModel.ShowInstrumentation = !ViewModel.ShowInstrumentation;
			}
		}

		private void OfflineDownloadClosed (object sender, Common.ViewModels.ActivityPopupViewModelBase.ClosedEvent args) {
			// Detaches the handler and closes every popup on the main thread.
			Device.BeginInvokeOnMainThread(() => {
				(sender as Common.Views.ActivityPopupPage).Closed -= OfflineDownloadClosed;
				Navigation.PopAllPopupAsyncFixed();
			});
		}

		/// <summary>
		/// Both handlers forward the view model's 3D open and close requests to the page.
		/// </summary>
		private void ViewModel_Opening3D (object sender, EventArgs e) {
			Open3D();
		}

		private void ViewModel_Closing3D (object sender, EventArgs e) {
			Close3D();
		}
	}
}
