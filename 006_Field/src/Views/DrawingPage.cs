using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BimServer.ClientAPI;
using BimServer.ClientAPI.Interfaces;
using BIMProxy;
using Common;
using Common.Ballooning;
using Common.BimEngine;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Models.SiteWalk;
using Common.Resources;
using static Common.Resources.ResourceManager;
using Common.Utilities;
using Common.Utilities.BIM;
using Common.ViewModels;
using Common.Views;
using Calbedex.GIS.Generic;
using Calbedex.GIS.Mobile;
using Calbedex.GIS.Models;
using Calbedex.Mobile.Common;
using RalsaRo.Geometry2D;
using Field.ARCore;
using Field.Caching;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using TileEngine.Model;
using TileEngine.TileProvider;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelectionMode = Field.ViewModels.SelectionMode;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DrawingPage : ExtendedContentPage
	{
		public new event EventHandler<BimSelection> LocationSelected;
		public event EventHandler DrawingUpdated;

		private DrawingViewModel ViewModel;
		private ThreeDView _CubeView;
		private SiteWalkNavigatorView _SiteWalkNavigatorView;

		/// <summary>
		/// Created on first access so it is never built before ViewModel exists; the camera handler
		/// is attached exactly once, with the instance.
		/// </summary>
		private SiteWalkNavigatorView SiteWalkNavigatorView
		{
			get
			{
				if (_SiteWalkNavigatorView == null)
				{
					_SiteWalkNavigatorView = new SiteWalkNavigatorView(ViewModel.RegistrationManager);
					_SiteWalkNavigatorView.CameraTransformChanged += SiteWalkNavigatorViewOnCameraTransformChanged;
				}

				return _SiteWalkNavigatorView;
			}
		}

		private ThreeDView CubeView
		{
			get
			{
				// Built lazily by CreateCubeView; the setter can clear the field so the next
				// access builds a fresh view.
				if (_CubeView == null) CreateCubeView();
				return _CubeView;
			}
			set { _CubeView = value; }
		}

		private DrawingTileMapView TileView;
		private BottomSheetDrawing BottomSheet2D;
		private BottomSheetMaps BottomSheetMaps;
		private DrawingCallout Callout3D;
		private Image CalloutSpot2D, CalloutSpot3D;
		private ElementFilter ElementFilter;

		private const double DefaultSliderValue = 0.5;
		private ConditionalFolderImageTuple currentConditionalFolderImage;

		private List<Property3DFilter> PropertyFilters = new List<Property3DFilter>();

		private Layout ExistingSplitViewBottomLayout;

		private FreeViewerHandler FreeViewerHandler;

		/// <summary>
		/// Reading this property has side effects. The first read stores the current UTC time and
		/// returns DateTime.MinValue. Later reads return the stored value. If the settings throw,
		/// the current time is returned and a save is attempted again through the setter.
		/// </summary>
		private static DateTime LastTimeVulkanDeprecationMessageShown
		{
			get
			{
				try
				{
					var nextTick = ProjectCache.Instance.Settings.LastTimeVulkanDeprecationMessageShown;
					// A stored value means the time was already recorded, so it is returned as is.
					if (nextTick != null) return nextTick.Value;

					ProjectCache.Instance.Settings.LastTimeVulkanDeprecationMessageShown = DateTime.UtcNow;
					ProjectCache.Instance.Settings.Save();
				}
				catch
				{
					LastTimeVulkanDeprecationMessageShown = DateTime.UtcNow;
					return DateTime.UtcNow;
				}

				// Reached only on the first read, after the current time has been stored, so the
				// caller sees the earliest possible time.
				return DateTime.MinValue;
			}
			set
			{
				// Kept in UTC so it compares with the DateTime.UtcNow values written by the
				// getter.
				ProjectCache.Instance.Settings.LastTimeVulkanDeprecationMessageShown = value.ToUniversalTime();
				ProjectCache.Instance.Settings.Save();
			}
		}

		public bool IsUsingDC2 => TileView?.UseDc2Rendering ?? false;

		public bool IsUsingVulkan => TileView?.UsingVulkanRendering ?? false;

		private bool _loadCachedSelection = true;
		private bool addedFileStoreCalloutButton;

		private bool IsFreeViewerReady;

		private double PreviousSliderValue = DefaultSliderValue;
		private bool IsHorizontalLayout = false;

		private bool HasRequested3DModelUpdate = false;
		private bool HasUpdatedBuildingInAnotherView = false;

		private bool CalculateOptimalCameraDirectionAndPositionTo3DElement = false;

		private bool HasPendingUpdatePopup;

		private Queue<Action> screenShotQueue = new Queue<Action>();

		/// <summary>
		/// Distance threshold used when snapping the user location.
		/// </summary>
		private const int UserLocationSnapDistanceThreshold = 25;

		private string RequiredZone = null;

		private Xamarin.Forms.Point? cubeTapPoint;
		/// <summary>
		/// Completed when GPU resources are released, so callers can await disposal.
		/// </summary>
		private TaskCompletionSource<bool> disposeGPUTcs;

		public DrawingPage(Mode mode, bool canChangeLocation, bool isModal, SelectionMode selectionMode = SelectionMode.Normal)
		{
			// Analytics view name is per mode, for example "DrawingPage_ViewRegistrations".
			this.SetAnalyticsViewName("DrawingPage_" + Enum.GetName(typeof(Mode), mode));

			ViewModel = new DrawingViewModel(mode, isModal, selectionMode);

			// The view model must be set before InitializeComponent so XAML bindings resolve
			// against it.
			this.SetViewModel(ViewModel);
			ViewModel.CanChangeLocation = canChangeLocation;

			InitializeComponent();

			// 2D Events
			ViewModel.DrawingSelectionClicked += ViewModel_DrawingSelectionClicked;
			ViewModel.DrawingTypeClicked += ViewModel_BimSelectionApplied;
			ViewModel.LocationClicked += ViewModel_LocationClicked;
			ViewModel.RegistrationsChanged += ViewModelRegistrationsChanged;

			// 3D Events
			ViewModel.Opening3D += ViewModel_Opening3D;
			ViewModel.Closing3D += ViewModel_Closing3D;

			// Computing
			ViewModel.ProviderChanged += ViewModel_ProviderChanged;

			// FreeViewer 
			ViewModel.FreeViewerReady += ViewModel_FreeViewerReady;
			ViewModel.ToggledFullScreen += ViewModel_ToggledFullScreen;

			// CubeView
			ViewModel.CubeReady += ViewModel_CubeReady;

			ViewModel.LoadFreeViewerFailed += ViewModel_LoadFreeViewerFailed;
			ViewModel.RemoveCutGizmo += ViewModel_RemoveCutGizmo;
			ViewModel.RemoveMeasuring += ViewModel_RemoveMeasuring;
			ViewModel.TaskReplyClicked += ViewModel_TaskReplyClicked;
			ViewModel.CaptureAddClicked += ViewModel_CaptureAddClicked;
			ViewModel.LocationChanged += ViewModel_LocationChanged;
			ViewModel.RoomsLoaded += ViewModel_RoomsLoaded;
			ViewModel.ZonesLoaded += ViewModel_ZonesLoaded;
			Loader.BuildingUpdated += Loader_BuildingUpdated;

			MainGrid.SizeChanged += MainGrid_SizeChanged;

			Expand3DButton.SetPadding(0);

			SetupFreeViewerHandler();

			NavigationPage.SetHasNavigationBar(this, false);
			// Visibility is updated after a short delay, once the layout has had time to settle.
			// ContinueWith runs this off the UI thread.
			Task.Delay(100).ContinueWith(t => ViewModel.UpdateVisibility());

			// Deferred to the main thread so margins are computed after the page is constructed.
			Device.BeginInvokeOnMainThread(UpdateButtonMargins);
		}

		public DrawingPage(IFilter filter, BimSelection selection = null, bool updateSelectionSettings = true, bool canChangeLocation = true)
			: this(Mode.ViewRegistrations, canChangeLocation, false)
		{
			ViewModel.UpdateSelectionSettings = updateSelectionSettings;
			if (selection != null)
			{
				ViewModel.Selection = selection;
			}

			ViewModel.Filter = filter;
			// Runs after Filter is set, so an update prompt applies to the filtered selection.
			CheckForLatestData(false);
			UpdateRoomLayer();
			UpdateZoneLayer();
		}

		public DrawingPage(BimSelection selection = null, Mode mode = Mode.ViewRegistrations, bool canChangeLocation = true, bool calculateOptimalCameraDirectionAndPositionTo3DElement = false, bool isModal = false)
			: this(mode, canChangeLocation, isModal)
		{
			if (selection != null)
			{
				// A map selection without a map type falls back to the standard map so the tile
				// view has a provider.
				if (selection.LocationType == LocationType.Map && selection.SelectedMapTypeItem == null)
				{
					selection.SelectedMapTypeItem = MapTypeItem.StandardMap;
				}

				ViewModel.Selection = selection;
				CalculateOptimalCameraDirectionAndPositionTo3DElement = calculateOptimalCameraDirectionAndPositionTo3DElement;
			}
		}

		public DrawingPage(IFilter filter, int drawingID, bool updateSelectionSettings = true, bool canChangeLocation = true, APP_FileStoreFile file = null, bool isModal = false)
			: this(Mode.ViewRegistrations, canChangeLocation, isModal)
		{
			// An explicit drawing ID takes precedence over the cached selection.
			_loadCachedSelection = false;
			ViewModel.UpdateSelectionSettings = updateSelectionSettings;
			ViewModel.SetDrawingID(drawingID, file);
			ViewModel.Filter = filter;
		}

		public DrawingPage(ControlPlanRegistrationFilter controlPlanFilter, BimSelection selection, Mode mode = Mode.ViewRegistrations, bool canChangeLocation = false, bool isModal = false, string requiredZone = null)
			: this(mode, canChangeLocation, isModal)
		{
			// Control plan pages never write their selection back to the settings.
			ViewModel.UpdateSelectionSettings = false;
			ViewModel.Selection = selection;
			ViewModel.RegistrationMode = RegistrationMode.TestPlan;
			ViewModel.Filter = controlPlanFilter;
			// Passed to the drawing selection tree to restrict the choice of zone.
			RequiredZone = requiredZone;
			CheckForLatestData(false);
			UpdateRoomLayer();
			UpdateZoneLayer();
		}

		public DrawingPage(BimSelection startSelection, BimSelection endSelection, SelectionMode selectionMode, bool isModal = false)
			: this(Mode.SelectLocation, selectionMode != SelectionMode.EndLocation, isModal, selectionMode)
		{
			switch (selectionMode)
			{
				case SelectionMode.StartLocation:
					// A missing start point defaults to the last drawing settings. Given points
					// are cloned so edits here don't change the caller's selection.
					startSelection = startSelection == null
						? BimSelection.FromDrawingSettings(ProjectCache.Instance.Settings)
						: startSelection.Clone();
					var validStart = SiteWalkLocationUtilities.ValidLocationForSiteWalk(startSelection, out _);
					// An invalid location leaves the selection empty so the user must pick again.
					ViewModel.Selection = validStart ? startSelection : null;
					break;
				case SelectionMode.EndLocation:
					endSelection = endSelection == null
						? BimSelection.From(startSelection.BuildingBaseID, startSelection.DrawingExternalID, startSelection.LevelExternalID)
						: endSelection.Clone();
					var validEnd = SiteWalkLocationUtilities.ValidLocationForSiteWalk(endSelection, out _);
					ViewModel.Selection = validEnd ? endSelection : null;
					break;
			}

			// Both spots are drawn with zero rotation. TileView may not exist yet, in which case
			// nothing is shown.
			if (startSelection?.MapPosition != null)
			{
				TileView?.ShowSpot(startSelection.MapPosition.Value, ResourceManager.Type.SiteWalkStart, 0f);
			}

			if (endSelection?.MapPosition != null)
			{
				TileView?.ShowSpot(endSelection.MapPosition.Value, ResourceManager.Type.SiteWalkEnd, 0f);
			}

			ViewModel.IsForSiteWalkSelection = true;
			// The cached selection is skipped for maps or when no valid selection exists, so it
			// does not override the site walk choice.
			if (ViewModel.ShowingMap || ViewModel.Selection == null)
			{
				_loadCachedSelection = false;
			}
		}

		private void ViewModel_DrawingSelectionClicked(object sender, EventArgs e)
		{
			CloseBottomSheet2D();

			if (ViewModel.ShowingMap)
			{
				HandleMapTypeBottomSheet();
			}
			else
			{
				var page = new Views.Popups.DrawingSelectionTreePage(GotDrawingSelection, ViewModel.Selection, ViewModel.Mode, ViewModel.GetCount, RequiredZone, ViewModel.IsForSiteWalkSelection);
				Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
			}
		}

#if DRAWINGPAGE_DRAWING_TYPE_SHEET
		// A drawing/map switch of another version of this page: it calls project assignments, a
		// view-mode setting and a settable ShowingMap no file holds. The drawing-type button goes
		// to ViewModel_BimSelectionApplied (DrawingPage.TileViewTap.xaml.cs), which switches through the view model's
		// previous drawing and map selections.
		private async void ViewModel_DrawingSwitchTypeClicked(object sender, EventArgs e)
		{
			var isShowingMap = ViewModel.ShowingMap;

			if (!isShowingMap)
			{
				// With no assignment for this building, GIS is allowed by default.
				var assignments = ProjectCache.Instance?.Project?.Assignments ?? new List<Assignment>();
				var assignment = assignments.Count > 0 ? assignments.FirstOrDefault(f => f.BuildingBaseID == ViewModel.Selection.BuildingBaseID) : null;
				var gisAllowed = assignment == null || assignment.IsGisApplicationAllowed;

				const string map = "Map";
				const string drawing = "BimFile";

				var items = new List<string[]>()
				{
					new[] {isShowingMap ? map : drawing, isShowingMap ? Locale.Current.Map : Locale.Current.Drawing},
					new[] {gisAllowed ? map : null, Locale.Current.Map}
				};

				var content = SimpleBottomSheet.GetPlatformSpecificPicker(
					null,
					async (selected, index) =>
					{
						switch (selected)
						{
							// A null key means no choice was made, so no state changes.
							case null:
								return;
							case drawing:
								{
									ViewModel.ShowingMap = false;
									break;
								}
							case map:
								{
									ViewModel.ShowingMap = true;
									break;
								}
							default:
								Debug.Assert(false, "Unknown method");
								break;
						}

						// Persisted so the chosen view mode is restored next time.
						ProjectCache.Instance.Settings.DrawingTypeViewMode = ViewModel.ShowingMap ? DrawingTypeViewMode.Map : DrawingTypeViewMode.Drawing;

						CheckForLatestData(false);
						// The delays let the bottom sheet animation finish before the selection
						// changes and reloads the view.
						await Task.Delay(200);
						CloseBottomSheet2D();
						await Task.Delay(100);

						if (!ViewModel.ShowingMap)
						{
							TileView?.RemoveMapProvider(ResourceTouple.Type.StandardMap);
							ApplyDrawingSelection(BimSelection.From(ViewModel.SelectedDrawing, ViewModel.SelectedLevel));
						}
						else
						{
							// Cloned and reassigned so the Selection setter fires and the map
							// loads with the standard map type.
							var selection = ViewModel.Selection.Clone();
							selection.SelectedMapTypeItem = MapTypeItem.StandardMap;
							ViewModel.Selection = selection;
						}
					},
					Locale.Current.DrawingViewModeSelection,
					items.Where(__ => __[0] != null));
				BottomSheet2D = new BottomSheetDrawing(Grid2D, isShowingMap ? map : drawing)
				{
					SmallContent = () =>
					{
						var lightBlueColor = AppStyleDefaulKeys.GetColor(AppStyleDefaulKeys.CellButtonBackgroundColorKey,
							AppStyleDefaulKeys.CellButtonBackgroundColorDefault);
						return
							new StackLayout()
							{
								Orientation = StackOrientation.Horizontal,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								Children =
								{
									new Label()
									{
										Text = Locale.Current.DrawingViewModeName,
										TextColor = AppStyleDefaulKeys.LabelTextColorBlack,
										FontSize = (double) Application.Current.Resources[AppStyleDefaulKeys.TextSizeSmallKey],
										FontFamily = Fonts.RegularFamilyName,
										LineBreakMode = LineBreakMode.WordWrap,
										VerticalTextAlignment = TextAlignment.Center,
										Margin = new Thickness(10, 0, 0, 0),
										WidthRequest = 140
									},
									new Label()
									{
										Text = ViewModel.ShowingMap ? Locale.Current.Map : Locale.Current.Drawing ,
										TextColor = AppStyleDefaulKeys.LabelTextColorBlack,
										FontSize = (double) Application.Current.Resources[AppStyleDefaulKeys.TextSizeSmallKey],
										FontFamily = Fonts.MediumFamilyName,
										LineBreakMode = LineBreakMode.TailTruncation,
										VerticalTextAlignment = TextAlignment.Center,
										LineHeight = 1.3,
									},
									new Common.Controls.FrameButton
									{
										PathIcon = ResourceManager.Instance.GetResourceUri(ResourceManager.Type.Chevron, NormalButton.GetTintColor(NormalButton.ButtonType.PrimaryCell)),
										WidthRequest = 32,
										HeightRequest = 38,
										HorizontalOptions = LayoutOptions.End,
										VerticalOptions = LayoutOptions.CenterAndExpand,
										PathIconHeightRequest = 12,
										HasShadow = false,
										HasHighlight = false,
										Rotation = 180,
										BackgroundColor = lightBlueColor,
										Padding = new Thickness(),
										Margin = new Thickness(0, -1, -1, 0),
										IsEnabled = false,
									}
								}
							};
					}
				};
			}
			else
			{
				// When the map is shown, this button switches straight back to the drawing without
				// a picker.
				ViewModel.ShowingMap = false;
				ProjectCache.Instance.Settings.DrawingTypeViewMode = DrawingTypeViewMode.Drawing;

				CheckForLatestData(false);
				await Task.Delay(200);
				CloseBottomSheet2D();
				await Task.Delay(100);

				if (!ViewModel.ShowingMap)
				{
					TileView?.RemoveMapProvider(ResourceTouple.Type.StandardMap);
					ApplyDrawingSelection(BimSelection.From(ViewModel.SelectedDrawing, ViewModel.SelectedLevel));
				}
				else
				{
					var selection = ViewModel.Selection.Clone();
					selection.SelectedMapTypeItem = MapTypeItem.StandardMap;
					ViewModel.Selection = selection;
				}
			}
		}
#endif

		private async void GotDrawingSelection(BimSelection selection)
		{
			// Waits for the modal to close before applying the selection, so the page reloads
			// while visible.
			await Navigation.PopModalAsyncFixed();
			ApplyDrawingSelection(selection);
		}

		private void ApplyDrawingSelection(BimSelection selection)
		{
			ViewModel.Selection = selection;
			// A new drawing starts a fresh selection history, and any spots from the previous
			// drawing are hidden.
			ViewModel.ResetSelectionStack();

			DeselectAndHideSpot();
			TileView?.HideSpot(ResourceManager.Type.SiteWalkEnd);

			CheckForLatestData(false);

			ViewModel.RegistrationManager.Update();
		}

		private async void CheckForLatestData(bool checkTimeSinceLastAttempt = false)
		{
			// Rooms are checked before the drawing so the rooms flag can follow the drawing
			// update.
			var checkForLatestRooms = await ViewModel.CheckForLatestRooms(checkTimeSinceLastAttempt);
			var (latestDrawing, checkStatus) = await CheckForLatestViewDrawing(checkTimeSinceLastAttempt);
			if (checkStatus != LatestViewDrawingStatus.Undefined)
			{
				// Delayed so the alert does not appear while the page is still loading.
				await Task.Delay(1000);

				// Any status not listed here throws, so a new status value must be added to this
				// switch.
				var message = checkStatus switch
				{
					LatestViewDrawingStatus.NewBimDrawing => L.T("There is a newer version of this drawing"),
					LatestViewDrawingStatus.NewBimDrawingInformation => L.T("Drawing information has changed"),
					LatestViewDrawingStatus.NewFileStoreDrawing => L.T("There is a newer version of this drawing"),
					LatestViewDrawingStatus.DrawingDeleted => L.T("This drawing has been deleted"),
					_ => throw new ArgumentOutOfRangeException()
				};
				if (checkStatus == LatestViewDrawingStatus.DrawingDeleted)
				{
					await DisplayAlert(message, null, L.T("OK"));
					// A deleted drawing clears the selection. Otherwise the selection moves to the
					// latest drawing.
					ViewModel.Selection = null;
				}
				else
				{
					await DisplayAlert(message, null, L.T("Update"));
					if (checkForLatestRooms)
					{
						ViewModel.UpdateRooms = true;
					}
					ViewModel.Selection = BimSelection.From(latestDrawing);
				}
				// Both paths refresh the cached BIM data and notify listeners.
				ProjectCache.Instance?.Bim?.Update(false, true);
				DrawingUpdated?.Invoke(null, EventArgs.Empty);
			}
			else if (checkForLatestRooms)
			{
				await Task.Delay(1000);
				if (await DisplayAlert(L.T("Drawing information has changed"), null, L.T("Update"), L.T("Later")))
				{
					ViewModel.UpdateRooms = true;
				}
				else
				{
					// When the user picks Later, the attempt time is recorded so checks with
					// checkTimeSinceLastAttempt can wait before asking again.
					ViewModel.SetRoomsLastUpdateAttempt();
				}

				// Self-assignment raises the selection change again so the view reloads with the
				// updated rooms.
				ViewModel.Selection = ViewModel.Selection;
				DrawingUpdated?.Invoke(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Handles the event when the filterbutton is clicked
		/// </summary>
		private void FilterButton_OnButtonClicked(object sender, EventArgs e)
		{
			if (!ViewModel.EnableRegistrationFilterButton)
			{
				return;
			}

			CloseBottomSheet2D();

			// The 3D callout is closed as the filter opens.
			CloseCallout3D(true);

			var filterPage = new RegistrationFilterMainPage(ViewModel.RegistrationManager);
			filterPage.FilterSelected += FilterSelected;
			filterPage.Popped += PoppedHandler;
			var navigationPage = new ExtendedNavigationPage(filterPage);
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.NavigationPage.SetHideNavigationBarSeparator(navigationPage, true);

			Navigation.PushModalAsyncFixed(navigationPage);
		}

		private void FilterSelected(object sender, RegistrationMode mode)
		{
			// The filter dialog is closed before the layers are refreshed.
			Navigation.PopModalAsyncFixed();
			ViewModel.RegistrationMode = mode;
			ViewModel.RegistrationManager.Update();
			UpdateRoomLayer();
			UpdateZoneLayer();
		}

		private void UpdateZoneLayer()
		{
			var zoneNames = ViewModel.RegistrationManager.GetZones();
			// Every zone is cleared first, so zones no longer in the filter lose their mark. A
			// null zone list marks none.
			TileView?.Zones?.ForEach(z => z.SelectedInFilter = false);
			TileView?.Zones?.Where(z => zoneNames?.Contains(z.ZoneName) ?? false).ForEach(z => z.SelectedInFilter = true);
		}

		private void UpdateRoomLayer()
		{
			if (TileView?.Rooms == null) return;

			var rooms = ViewModel.RegistrationManager.GetRooms();
			// A null room list marks no room as selected.
			var roomIdentifiers = rooms?.Select(x => x?.Room.UniqueID).ToList();

			foreach (var room in TileView.Rooms)
			{
				room.SelectedInFilter = roomIdentifiers?.Contains(room.LuceneRoom.UniqueID) ?? false;
			}
		}

		private void ViewModel_RoomsLoaded(object sender, EventArgs e)
		{
			UpdateRoomLayer();
		}

		private void ViewModel_ZonesLoaded(object sender, EventArgs e)
		{
			UpdateZoneLayer();
		}

		
		/// <summary>
		/// Handles cleanup when the filter pop-up is removed from the navigation stack
		/// </summary>
		private void PoppedHandler(object sender, EventArgs e)
		{
			RegistrationFilterMainPage page = (RegistrationFilterMainPage) sender;
			// Unsubscribes so the popped page is not kept alive by this page's handlers.
			page.FilterSelected -= FilterSelected;
			page.Popped -= PoppedHandler;
		}

		public void DeselectGisGroups()
		{
			// Passing null clears the selected GIS groups, and the flag tells the tile view to
			// redraw them.
			ViewModel.Selection?.Update((List<GisGroupData>)null);
			if (TileView != null)
			{
				TileView.SelectedGisGroupsUpdated = true;
			}
		}

		private void SetSelectedGisGroups()
		{
			if (ViewModel.Selection?.LatitudeLongitude == null)
			{
				return;
			}

			var position = ViewModel.Selection.LatitudeLongitude.Value;

			var positionDistance = new List<(GisGroupData gisGroup, double distance)>();
			foreach (var gisLayer in ViewModel.GisLayers.Where(x => x.IsActive))
			{
				// Collects nearby groups from active layers only, each paired with its distance.
				var nearbyGeometryGroups = GisUtilities.GetNearbyGeometryGroups(gisLayer.Layer, position).Select(x => (gisLayer, x.Item1, x.Item2));
				positionDistance.AddRange(nearbyGeometryGroups.Select(x => (new GisGroupData(x.gisLayer, x.Item2), x.Item3)));
			}

			var groupsClosest = positionDistance
				.OrderBy(x => x.distance)
				.Select(x => x.gisGroup);
			
			// Keeps the five closest groups. If there are fewer, all of them are kept. TileView is
			// assumed to exist here.
			ViewModel.Selection.Update(groupsClosest.Take(5).ToList());
			TileView.SelectedGisGroupsUpdated = true;
		}
	}
}
