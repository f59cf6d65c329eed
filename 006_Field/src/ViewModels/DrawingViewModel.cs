/*
 * Drives a page that shows a project location either as a tiled 2D drawing or as a map, with an
 * optional secondary 3D view, and overlays registrations, rooms, zones, drawing links and markups
 * on it. Assigning Selection is the central step: it records the previous drawing and map
 * selections, hands the selection to the RegistrationManager, and routes to SetMapData or
 * SetDrawingData. Those load tile properties from local files, a cached manifest or the tile
 * cache, build a tile provider and raise ProviderChanged. The view then calls SetTileIsReady,
 * which loads zones and rooms and starts location monitoring. Most button flags are computed
 * properties that are re-announced together through UpdateVisibility.
 */
using BIMProxy;
using BimServer.Rendering;
using BimServer.Rendering.CC2;
using BimServer.Rendering.CC2.LOD;
using BimServer.Shared;
using static BimServer.Shared.DrawingGridCell;
using BimServer.Shared.Lucene;
using BimServer.Shared.Lucene.Model;
using BimServer.Shared.LUCENEINDEXMODELLib;
using Common;
using Common.AR;
using Common.BimEngine;
using Common.BimEngine.Basics;
using Common.BimEngine.Events;
using Common.BimEngine.Viewer;
using Common.Caching;
using Common.Controls;
using Common.Controls.BottomSheetSelection;
using Common.DependencyServices;
using Common.Models;
using static Common.Models.PushNotifications;
using Common.Overlay;
using Common.Utilities;
using Common.Utilities.Snapping;
using Common.ViewModels;
using Common.Web;
using Calbedex.GIS.Mobile;
using RalsaRo.Enums;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using RalsaRo.Helpers.GisTransform.WGS84Local;
using RalsaRo.Util;
using Field.Caching;
using Field.Controls;
using static Field.Controls.BottomSheetMaps;
using Field.Models;
using Field.Models.Checklist;
using Field.ModuleFileStore;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Utilities;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using TileEngine.Core;
using TileEngine.TileProvider;
using Xamarin.Essentials;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace Field.ViewModels
{
    /// <summary>
    /// Subscribes in its constructor to its RegistrationManager, to the project configuration
    /// status and to static silent push notifications. DisposeViewModel removes each of those
    /// handlers, so any new subscription added to the constructor needs a matching removal there.
    /// </summary>
    public class DrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// Outcome of ValidRoomFetch. FAILED makes GetRoomsAsync throw and allows a retry download
        /// after 15 minutes. UNSUCCESSFULL means there are no rooms to show and no retry is due.
        /// SUCCESS means room property directories exist locally.
        /// </summary>
        public enum RoomFetchAttemptEnum
        {
            UNSUCCESSFULL,
            SUCCESS,
            FAILED
        }

        /// <summary>
        /// The initial value is passed to the RegistrationManager constructor; later changes reach
        /// the manager through the RegistrationMode setter.
        /// </summary>
        RegistrationMode _RegistrationMode = RegistrationMode.Task;

        /// <summary>
        /// Returns a new empty list rather than null when links are hidden or no cache exists yet,
        /// so bindings never receive null. CanShowDrawingLinks depends on Mode, IsMeasuring and
        /// ShowingSecondaryView, which is why UpdateVisibility and the ShowingSecondaryView setter
        /// re-announce this property.
        /// </summary>
        public List<Service.APP_DrawingLink> DrawingLinks
        {
            get
            {
                if (!CanShowDrawingLinks || drawingLinksCache == null)
                    return new List<Service.APP_DrawingLink>();

                return drawingLinksCache.Links;
            }
        }

        /// <summary>
        /// Falls back to an empty list until a markups cache is set up; it is re-announced on cache
        /// changes and after a PDF scale correction.
        /// </summary>
        public List<Service.APP_DrawingMarkup> DrawingMarkups =>
            drawingMarkupsCache?.Markups ?? new List<Service.APP_DrawingMarkup>();

        /// <summary>
        /// Both bounds are read from the current selection and are re-announced when the drawing
        /// links cache changes and at the end of SetMapData.
        /// </summary>
        public Double2? ViewportMin => Selection?.ViewportMin;
        public Double2? ViewportMax => Selection?.ViewportMax;

        bool _DrawingSelected;
        BimSelection _Selection;
        public int BaseFilterID;

        string _Filter3DCount;
        bool _ShowingSecondaryView;
        bool _IsCutting;
        bool _ShowingFullScreen;

        bool _Has3D;

        string _DrawingName;

        List<RoomDrawingPolygon> _Rooms;
        List<ZoneDrawingPolygon> _Zones;
        List<GisLayerData> _GisLayers = new List<GisLayerData>();

        public List<int> ViewFilterIDs = new List<int>();

        public bool IsForSiteWalkSelection
        {
            get { return _IsForSiteWalkSelection; }
            set
            {
                _IsForSiteWalkSelection = value;
                OnPropertyChanged(nameof(IsForSiteWalkSelection));
            }
        }

        private bool _IsForSiteWalkSelection;

        /// <summary>
        /// Plain fields with no change notification. ShowBackButton, Show3DFilterButton,
        /// ShowAugmentedRealityButton and CanShowSiteWalkRegistrations read them, so callers that
        /// change them should call UpdateVisibility afterwards.
        /// </summary>
        public bool IsComingBackFromReportPage = false;
        public bool IsShowingSiteWalk = false;

        bool _HasNoVisible3DElements;
        
        public ICommand LocationCommand { get; private set; }
        public ICommand Open3DCommand { get; private set; }
        public ICommand Close3DCommand { get; private set; }
        public ICommand ToggleFullScreenCommand { get; private set; }
        public ICommand RetryCommand { get; private set; }
        public ICommand RemoveCutGizmoCommand { get; private set; }
        public ICommand RemoveMeasuringCommand { get; private set; }
        public ICommand DrawingSelectionTappedCommand { get; private set; }
        public ICommand DrawingTypeTappedCommand { get; private set; }
        public ICommand ShowMeasureAxisCutSliderCommand { get; private set; }
        
        bool _ShowStatusLabel;
        bool _HasDrawingFailed;
        Color _PageStatusBackgroundColor;
        string _StatusLabel;
        string _StatusDetail;
        bool _CubeIsReady;
        bool _TileIsReady;
        FormattedString _DrawingBreadcrumb;

        bool? _FreeModeSupported;

        bool _Show3DView;

        bool _IsMeasuring;
        bool _IsAxisMeasuring;
        bool _IsAxisCutting;
        bool _ShowMeasureAxisCutSlider;

        public event EventHandler DrawingSelectionClicked;
        public event EventHandler DrawingTypeClicked;
        public event EventHandler<MapPosition> LocationClicked;
        public event EventHandler Opening3D;
        public event EventHandler Closing3D;
        public event EventHandler RegistrationsChanged;
        public event EventHandler<TileProviderBase> ProviderChanged;
        public event EventHandler CubeReady;
        public event EventHandler<bool> FreeViewerReady;
        public event EventHandler ToggledFullScreen;
        public event EventHandler LoadFreeViewerFailed;
        public event EventHandler RemoveCutGizmo;
        public event EventHandler RemoveMeasuring;
        public event EventHandler<TaskDrawingCalloutItem> TaskReplyClicked;
        public event EventHandler<CaptureDrawingCalloutItem> CaptureAddClicked;
        public event EventHandler<Double2> LocationChanged;
        public event EventHandler RoomsLoaded;
        public event EventHandler ZonesLoaded;

        /// <summary>
        /// Read by ShowDrawingButton. It raises no notification of its own.
        /// </summary>
        public bool CanChangeLocation { get; set; } = true;
        /// <summary>
        /// When false, SetDrawingData does not write the building, drawing and level of the new
        /// selection into the saved project settings.
        /// </summary>
        public bool UpdateSelectionSettings = true;
        /// <summary>
        /// In map view this holds latitude and longitude. On a drawing with a mapping and a GIS
        /// transform it holds 2D drawing coordinates. The Selection setter resets it to null.
        /// </summary>
        public Double2? UserLocation;
        /// <summary>
        /// MinValue means the next throttled CheckForLatestViewDrawing runs at once; the Selection
        /// setter resets it to that.
        /// </summary>
        DateTime ViewDrawingLastUpdateAttempt = DateTime.MinValue;

        /// <summary>
        /// When true, GetRoomsAsync downloads rooms if online and then clears the flag. While it is
        /// set, CheckForLatestRooms returns false.
        /// </summary>
        public bool UpdateRooms;

        /// <summary>
        /// Throttle for room retries and for CheckForLatestRooms. It is reset to MinValue when the
        /// selection moves to another building base, so a wait for one building does not delay
        /// another.
        /// </summary>
        private DateTime RoomsLastUpdateAttempt = DateTime.MinValue;
        public bool IsFinishedDownloadingRooms = false;
        /// <summary>
        /// Reset to UNSUCCESSFULL whenever Rooms is set to null, which SetDrawingData and
        /// SetMapData do on every selection change. A retry of a failed fetch therefore only
        /// happens for a failure recorded since the last selection change.
        /// </summary>
        RoomFetchAttemptEnum _fetchAttemptEnum = RoomFetchAttemptEnum.UNSUCCESSFULL;

        /// <summary>
        /// Selections saved by PushSelection; PopSelection restores the most recent one, and
        /// ResetSelectionStack replaces the list.
        /// </summary>
        List<BimSelection> navigationStack = new List<BimSelection>();

        public APP_LandingData CurrentLandingData;

        /// <summary>
        /// Building ID whose 3D model was last requested, or -1 for none. Open3DHandler and
        /// LoadFreeViewer compare it with the selected building to decide whether the model must be
        /// reloaded.
        /// </summary>
        int _Loaded3DBuilding = -1;

        /// <summary>
        /// Obtained once in the constructor for this project; GetBimSelectionDrawingTypeSwitched
        /// refreshes it or waits for it.
        /// </summary>
        public MapCache MapCache;

        private bool _showInstrumentation = false;

        /// <summary>
        /// Current tile provider, replaced by SetMapData and by each SetTileProvider overload. Room
        /// and zone polygons are built against it, and UpdateDrawingScaleForOldPDFs reads its
        /// extent.
        /// </summary>
        TileProviderBase provider;
        /// <summary>
        /// Static weak table keyed by the BimDrawing object. Entries do not keep drawings alive and
        /// are shared by every instance of this view model, so one drawing object has its scale
        /// corrected at most once.
        /// </summary>
        static readonly ConditionalWeakTable<object, object> scaleCorrectedDrawings = new ConditionalWeakTable<object, object>();
        /// <summary>
        /// Each is rebound by its setup method, which first removes the handler from the cache it
        /// replaces.
        /// </summary>
        DrawingLinksCache drawingLinksCache;
        DrawingMarkupsCache drawingMarkupsCache;

        public bool DrawingSelected
        {
            get { return _DrawingSelected; }
            set
            {
                _DrawingSelected = value;
                OnPropertyChanged(nameof(DrawingSelected));
            }
        }

        /// <summary>
        /// The setter steps depend on each other, so keep their order. The previous selections are
        /// computed while _Selection still holds the old value, because GetUpdatedPreviousSelection
        /// reads it. Example: showing drawing D and assigning map M sets PreviousDrawingSelection
        /// to D. PreviousMapSelection becomes M only if it was null; otherwise it keeps its value.
        /// </summary>
        public BimSelection Selection
        {
            get { return _Selection; }
            set
            {
                PreviousDrawingSelection = GetUpdatedPreviousSelection(value, PreviousDrawingSelection, LocationType.Drawing);
                PreviousMapSelection = GetUpdatedPreviousSelection(value, PreviousMapSelection, LocationType.MapView);
                // This compares against the old selection before it is replaced. Moving to another
                // building clears the room throttle and the finished flag, so CheckForLatestRooms
                // waits for the new building's rooms to load.
                if (Selection?.BuildingBaseID != value?.BuildingBaseID)
                {
                    RoomsLastUpdateAttempt = DateTime.MinValue;
                    IsFinishedDownloadingRooms = false;
                }
                _Selection = value;
                RegistrationManager.Selection = _Selection;
                UserLocation = null;
                // SetMapData returns a Task that is not awaited here. Either branch resets rooms,
                // zones and status before any tile work begins.
                if (_Selection?.LocationType == LocationType.MapView)
                    SetMapData();
                else
                    SetDrawingData();
                UpdateFloatBarLabelText();
                // Clearing the throttle lets the next throttled CheckForLatestViewDrawing query
                // the server for the new selection straight away.
                ViewDrawingLastUpdateAttempt = DateTime.MinValue;
            }
        }

        public BimSelection PreviousDrawingSelection { get; private set; }
        public BimSelection PreviousMapSelection { get; private set; }

        public ProjectItem CurrentProject => UserCache.Instance.ProjectItemCache.CurrentProject;

        public RegistrationManager RegistrationManager { get; }

        public RegistrationMode RegistrationMode
        {
            get { return _RegistrationMode; }
            // Only RegistrationModeName is re-announced; the mode itself is also pushed to the
            // RegistrationManager.
            set
            {
                _RegistrationMode = value;
                RegistrationManager.Mode = RegistrationMode;
                OnPropertyChanged(nameof(RegistrationModeName));
            }
        }

        public string RegistrationModeName => RegistrationUtilities.ToString(RegistrationMode);

        /// <summary>
        /// Write-only. The pattern match decides which filter slot of the RegistrationManager is
        /// replaced and which registration mode follows from it. A value of another type changes no
        /// filter, but Update still runs. For control plans, the plan type must map to a mode,
        /// because .Value throws on a null mapping.
        /// </summary>
        public IFilter Filter
        {
            set
            {
                switch (value)
                {
                    case TaskFilter taskFilter:
                        RegistrationManager.TaskFilter = taskFilter;
                        RegistrationMode = RegistrationMode.Task;
                        break;
                    case ChecklistFilter checklistFilter:
                        RegistrationManager.ChecklistFilter = checklistFilter;
                        RegistrationMode = checklistFilter.Mode;
                        break;
                    case ControlPlanRegistrationFilter controlPlanFilter:
                        RegistrationManager.ControlPlanRegistrationFilter = controlPlanFilter;
                        RegistrationMode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(controlPlanFilter.PlanType).Value;
                        break;
                    case CaptureFilter captureFilter:
                        RegistrationManager.CaptureFilter = captureFilter;
                        RegistrationMode = RegistrationMode.CapturePhotos;
                        break;
                }
                RegistrationManager.Update();
            }
        }

        public string Filter3DCount
        {
            get { return _Filter3DCount; }
            set
            {
                // The equality check stops bindings from being notified when the count text has
                // not changed.
                if (value == _Filter3DCount)
                    return;
                _Filter3DCount = value;
                OnPropertyChanged(nameof(Filter3DCount));
            }
        }

        public bool ShowingSecondaryView
        {
            get { return _ShowingSecondaryView; }
            // Leaving the 3D view clears the 3D-only parts of the selection (camera, click
            // direction, peeled elements, target, coordinates and element), so they are not
            // carried back into the 2D drawing. Visibility and registrations are then refreshed,
            // because CanShowRegistrations and CanShowDrawingLinks depend on this flag.
            set
            {
                _ShowingSecondaryView = value;
                if (!_ShowingSecondaryView && Selection != null)
                {
                    Selection.CameraDirection = null;
                    Selection.ClickDirection = null;
                    Selection.PeeledColors = null;
                    Selection.PeeledUniqueIDs = null;
                    Selection.TargetPosition = null;
                    Selection.LatitudeLongitude = null;
                    Selection.ElementUniqueID = null;
                    Selection.ElementName = null;
                }
                UpdateVisibility();
                DispatchRegistrationChanged();
                OnPropertyChanged(nameof(DrawingLinks));
                OnPropertyChanged(nameof(ShowingSecondaryView));
            }
        }

        public bool IsCutting
        {
            get { return _IsCutting; }
            set
            {
                _IsCutting = value;
                UpdateVisibility();
            }
        }

        public bool ShowRemoveCutButton => IsCutting;

        public bool ShowingFullScreen
        {
            get { return _ShowingFullScreen; }
            set
            {
                _ShowingFullScreen = value;
                OnPropertyChanged(nameof(ShowingFullScreen));
                OnPropertyChanged(nameof(ShowCloseButton));
            }
        }

        public bool Has3D
        {
            get { return _Has3D; }
            set
            {
                _Has3D = value;
                UpdateVisibility();
                OnPropertyChanged(nameof(Has3D));
            }
        }

        public string DrawingName
        {
            get { return _DrawingName; }
            set
            {
                _DrawingName = value;
                OnPropertyChanged(nameof(DrawingName));
            }
        }

        public List<RoomDrawingPolygon> Rooms
        {
            get { return _Rooms; }
            // Assigning null also resets the room fetch state, which is how a selection change
            // clears any earlier FAILED result.
            set
            {
                _Rooms = value;
                if (_Rooms == null)
                    _fetchAttemptEnum = RoomFetchAttemptEnum.UNSUCCESSFULL;
                OnPropertyChanged(nameof(Rooms));
            }
        }

        public List<ZoneDrawingPolygon> Zones
        {
            get { return _Zones; }
            set
            {
                _Zones = value;
                OnPropertyChanged(nameof(Zones));
            }
        }

        public List<GisLayerData> GisLayers
        {
            get { return _GisLayers; }
            set
            {
                _GisLayers = value;
                OnPropertyChanged(nameof(GisLayers));
            }
        }

        public bool IsModal { get; }

        /// <summary>
        /// A project that is null makes IsSoldUnitProject == false evaluate to false, so the button
        /// stays hidden until a project is loaded.
        /// </summary>
        public bool ShowMeasure2DButton =>
            (Selection?.CanMeasure ?? false)
            && CurrentProject?.IsSoldUnitProject == false
            && !ShowRemoveMeasure2DButton
            && !ShowingSecondaryView;

        /// <summary>
        /// The 3D entry point needs tiles ready and a building with 3D. It stays hidden in map
        /// view, while measuring, on sold-unit projects and during site-walk selection.
        /// </summary>
        public bool Show3DButton =>
            !ShowingSecondaryView && Has3D && TileIsReady && !IsMeasuring && !ShowingMap
            && CurrentProject?.IsSoldUnitProject == false
            && !IsForSiteWalkSelection;

        /// <summary>
        /// A null FreeModeSupported counts as supported, so the button shows before FreeEngineReady
        /// reports. An explicit false hides it.
        /// </summary>
        public bool Show3DFilterButton =>
            ShowingSecondaryView && (FreeModeSupported ?? true) && !IsMeasuring && !IsShowingSiteWalk;

        /// <summary>
        /// Example in 3D while measuring: with IsAxisMeasuring true, the measure and cut buttons
        /// show and the axis button is hidden. With it false, the reverse is true.
        /// </summary>
        public bool ShowMeasure3DButton => ShowingSecondaryView && IsMeasuring && IsAxisMeasuring;

        public bool ShowMeasureCutButton => ShowingSecondaryView && IsMeasuring && IsAxisMeasuring;

        public bool ShowMeasureAxisButton => ShowingSecondaryView && IsMeasuring && !IsAxisMeasuring;

        /// <summary>
        /// The cut icon switches to its remove variant while an axis cut is active.
        /// </summary>
        public string MeasureCutIcon => IsAxisCutting ? "CutRemove.png" : "Cut.png";

        public bool IsMeasuring3D => ShowingSecondaryView && IsMeasuring;

        public bool ShowRemoveMeasure3DButton => ShowingSecondaryView && IsMeasuring;

        public bool ShowRemoveMeasure2DButton => !ShowingSecondaryView && IsMeasuring;

        /// <summary>
        /// Filtering is offered only in ViewRegistrations mode, on the 2D drawing, once tiles are
        /// ready. A selection whose IsSeparate is true also hides it.
        /// </summary>
        public bool ShowFilterButton =>
            TileIsReady && !ShowingSecondaryView && Mode == Mode.ViewRegistrations && !IsMeasuring && Selection?.IsSeparate != true;

        /// <summary>
        /// Needs GPS on the drawing or map view (DrawingHasGPS) and is hidden in screen-capture
        /// mode and in 3D.
        /// </summary>
        public bool ShowLocationButton =>
            TileIsReady && DrawingHasGPS && Selection?.IsSeparate != true && Mode != Mode.ScreenCapture && !ShowingSecondaryView;

        public bool EnableLocationButton => HasRequestedPermission;

        public bool ShowFullScreenButton => ShowingSecondaryView && (FreeModeSupported ?? true);

        /// <summary>
        /// HasDrawings is a nullable bool compared with true, so unknown or false hides the close
        /// button. This keeps the Free BIM page, which has no drawings, in 3D.
        /// </summary>
        public bool ShowCloseButton =>
            ShowingSecondaryView && !ShowingFullScreen && ProjectCache.Instance.Bim.HasDrawings == true;

        public bool ShowMoreButton =>
            TileIsReady && DrawingSelected && !IsMeasuring && !ShowingSecondaryView && !ShowingMap
            && (!IsSoldUnitProject || Mode == Mode.ViewRegistrations);

        /// <summary>
        /// After SetDrawingError clears IsBusy without marking tiles ready, this becomes true and
        /// the Retry command is reachable.
        /// </summary>
        public bool ShowRetryButton => !TileIsReady && !IsBusy && DrawingSelected;

        public bool ShowScreenshotButton => DrawingSelected && Mode == Mode.ScreenCapture;

        public bool Show3DScreenshotButton => ShowScreenshotButton && ShowingFullScreen;

        public bool ShowDrawingName => DrawingSelected && !ShowingMap && !string.IsNullOrEmpty(DrawingName);

        public bool EnableRegistrationFilterButton => !ShowingSecondaryView && TileIsReady;

        public bool ShowAugmentedRealityButton =>
            ShowingSecondaryView && !IsMeasuring && CurrentProject != null && CurrentProject.HasTango
            && !CurrentProject.IsFieldPunchlist && FreeModeSupported == true && !IsShowingSiteWalk;

        /// <summary>
        /// Shows when the page has its own drawing history or the navigation stack is deeper than
        /// one page, unless the page was reached back from a report.
        /// </summary>
        public bool ShowBackButton =>
            !IsComingBackFromReportPage && (HasDrawingsInNavigationStack || Navigation.NavigationStackCount > 1);

        public bool ShowClose2DButton => IsModal && !ShowBackButton;

        /// <summary>
        /// Both buttons are enabled only once LoadFreeViewer has produced model data.
        /// </summary>
        public bool EnableAugmentedRealityButton => FreeModelData != null;

        public bool Enable3DFilterButton => FreeModelData != null;

        public bool HasNoVisible3DElements
        {
            get { return _HasNoVisible3DElements; }
            // Besides its own value it re-announces the 3D status label texts and colour, which
            // are derived from this flag and FreeModeSupported.
            set
            {
                _HasNoVisible3DElements = value;
                OnPropertyChanged(nameof(ShowStatus3DLabel));
                OnPropertyChanged(nameof(Status3DLabel));
                OnPropertyChanged(nameof(Status3DDetail));
                OnPropertyChanged(nameof(Status3DBackgroundColor));
                OnPropertyChanged(nameof(EnableAugmentedRealityButton));
            }
        }

        public bool ShowingMap => Selection?.LocationType == LocationType.MapView;

        /// <summary>
        /// Reads the current project straight from the user cache; a missing project or MapEnabled
        /// flag hides the drawing-type switch.
        /// </summary>
        public bool ShowDrawingTypeButton =>
            !IsSoldUnitProject
            && (UserCache.Instance.ProjectItemCache.CurrentProject?.MapEnabled ?? false)
            && !IsForSiteWalkSelection;

        public bool ShowDrawingButton => !ShowingSecondaryView && Selection?.IsSeparate != true && CanChangeLocation;

        public bool EnableStatusBar => !ShowingSecondaryView;

        public bool ShowStatusLabel
        {
            get { return _ShowStatusLabel; }
            set
            {
                _ShowStatusLabel = value;
                OnPropertyChanged(nameof(ShowStatusLabel));
                UpdateVisibility();
            }
        }

        public bool HasDrawingFailed
        {
            get { return _HasDrawingFailed; }
            // Only IsLoadingRegistrations is re-announced, because this flag suppresses the
            // loading indicator after a failure.
            set
            {
                _HasDrawingFailed = value;
                OnPropertyChanged(nameof(IsLoadingRegistrations));
            }
        }

        public Color PageStatusBackgroundColor
        {
            get { return _PageStatusBackgroundColor; }
            set
            {
                _PageStatusBackgroundColor = value;
                OnPropertyChanged(nameof(PageStatusBackgroundColor));
            }
        }

        public string StatusLabel
        {
            get { return _StatusLabel; }
            set
            {
                _StatusLabel = value;
                OnPropertyChanged(nameof(StatusLabel));
            }
        }

        public string StatusDetail
        {
            get { return _StatusDetail; }
            set
            {
                _StatusDetail = value;
                OnPropertyChanged(nameof(StatusDetail));
            }
        }

        public bool CubeIsReady
        {
            get { return _CubeIsReady; }
            set
            {
                _CubeIsReady = value;
                OnPropertyChanged(nameof(CubeIsReady));
                UpdateVisibility();
            }
        }

        public bool TileIsReady
        {
            get { return _TileIsReady; }
            set
            {
                _TileIsReady = value;
                OnPropertyChanged(nameof(TileIsReady));
            }
        }

        /// <summary>
        /// Selection?.IsSeparate == false evaluates to false when there is no selection, so no
        /// loading indicator shows before a location is chosen.
        /// </summary>
        public bool IsLoadingRegistrations =>
            DrawingSelected && RegistrationManager.IsBusy
            && Selection?.IsSeparate == false && !ShowingSecondaryView && RegistrationManager.HasFilter
            && !IsBusy && Mode == Mode.ViewRegistrations && !HasDrawingFailed;

        public FormattedString DrawingBreadcrumb
        {
            get { return _DrawingBreadcrumb; }
            set
            {
                _DrawingBreadcrumb = value;
                OnPropertyChanged(nameof(DrawingBreadcrumb));
            }
        }

        public Mode Mode { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public MapLayerTypeCategoryButtonType SelectedMapLayerTypeCategory { get; set; }
        public bool HasRequestedPermission { get; set; }
        public bool LimitRegistrationsToFilteredZone { get; set; }

        /// <summary>
        /// Registrations cannot be created on a selection whose IsSeparate is not false, or on a
        /// file-store file in a version-set folder.
        /// </summary>
        public bool CanCreateRegistrations =>
            Mode == Mode.ViewRegistrations && RegistrationUtilities.CanCreateRegistrations()
            && Selection?.IsSeparate == false
            && Selection?.FileStoreFile?.FolderType != APP_FileStoreFolderTypeEnum.VersionSet;

        /// <summary>
        /// Unlike CanShowRegistrations, site-walk registrations stay visible in the secondary view
        /// while a site walk is shown.
        /// </summary>
        public bool CanShowSiteWalkRegistrations =>
            (!ShowingSecondaryView || IsShowingSiteWalk)
            && Mode != Mode.SelectLocation && Mode != Mode.ViewLocation && Mode != Mode.ScreenCapture
            && !IsMeasuring;

        public bool CanShowRegistrations =>
            Mode != Mode.SelectLocation && Mode != Mode.ViewLocation && Mode != Mode.ScreenCapture
            && !IsMeasuring && !ShowingSecondaryView;

        public bool CanShowDrawingLinks => Mode != Mode.SelectLocation && !IsMeasuring && !ShowingSecondaryView;

        public string DRofusArticleNumber { get; private set; }

        public Loader.LoadedModelData FreeModelData { get; private set; }

        /// <summary>
        /// Null until the 3D engine reports through FreeEngineReady. False switches the 3D status
        /// texts to the "not supported" variant and turns off buttons that use (FreeModeSupported
        /// ?? true).
        /// </summary>
        public bool? FreeModeSupported
        {
            get { return _FreeModeSupported; }
            set
            {
                _FreeModeSupported = value;
                OnPropertyChanged(nameof(ShowStatus3DLabel));
                OnPropertyChanged(nameof(Status3DLabel));
                OnPropertyChanged(nameof(Status3DDetail));
                OnPropertyChanged(nameof(Status3DBackgroundColor));
            }
        }

        /// <summary>
        /// Example: FreeModeSupported true and HasNoVisible3DElements true shows "No visible 3D
        /// objects" on the status background colour. FreeModeSupported false shows the unsupported
        /// text on white, whatever the other flag.
        /// </summary>
        public bool ShowStatus3DLabel => FreeModeSupported == false || HasNoVisible3DElements;

        public string Status3DLabel =>
            FreeModeSupported == false ? L.T("3D not supported") : L.T("No visible 3D objects");

        public string Status3DDetail =>
            FreeModeSupported == false
                ? L.T("Your device does not meet the minimum requirement for using 3D.")
                : L.T("All objects are hidden by filters.");

        public Color Status3DBackgroundColor =>
            FreeModeSupported == false ? CalbedexColors.White : CalbedexColors.Status3DBackgroundColor;

        public bool Show3DView
        {
            get { return _Show3DView; }
            set
            {
                _Show3DView = value;
                OnPropertyChanged(nameof(Show3DView));
            }
        }

        public bool HasShownDisclaimerMessageOnce { get; set; }

        public bool IsMeasuring
        {
            get { return _IsMeasuring; }
            set
            {
                _IsMeasuring = value;
                UpdateVisibility();
                OnPropertyChanged(nameof(IsMeasuring));
            }
        }

        public bool IsAxisMeasuring
        {
            get { return _IsAxisMeasuring; }
            set
            {
                _IsAxisMeasuring = value;
                UpdateVisibility();
                OnPropertyChanged(nameof(IsAxisMeasuring));
            }
        }

        public bool IsAxisCutting
        {
            get { return _IsAxisCutting; }
            set
            {
                _IsAxisCutting = value;
                UpdateVisibility();
                OnPropertyChanged(nameof(IsAxisCutting));
            }
        }

        public bool ShowMeasureAxisCutSlider
        {
            get { return _ShowMeasureAxisCutSlider; }
            set
            {
                _ShowMeasureAxisCutSlider = value;
                OnPropertyChanged(nameof(ShowMeasureAxisCutSlider));
            }
        }

        /// <summary>
        /// Map view always counts as having GPS. A drawing needs a non-blank GISTransform string on
        /// its building's transform.
        /// </summary>
        bool DrawingHasGPS =>
            !string.IsNullOrWhiteSpace(Selection?.BuildingData?.Transform?.GISTransform) || ShowingMap;

        public bool IsARSupported { get; private set; }
        public string ARNotSupportedReason { get; private set; }

        public bool HasDrawingsInNavigationStack => navigationStack.Any();

        /// <summary>
        /// Elevation control is offered in full screen or for infrastructure buildings.
        /// </summary>
        public bool AllowElevationControl =>
            ShowingFullScreen || Selection?.Building?.ConstructionType == BuildingConstructionTypeEnum.Infrastructure;

        public bool IsLocationEnabled => LocationHelper.Instance.LocationEnabled;

        public MeasuringMode DefaultMeasuringMode => MeasuringMode.AxisMeasureCut;

        public bool IsSoldUnitProject => CurrentProject?.IsSoldUnitProject ?? false;

        public bool ShowInstrumentation
        {
            // The getter also requires Android, so setting true on another platform still reads
            // back false.
            get { return Device.RuntimePlatform == Device.Android && _showInstrumentation; }
            set
            {
                _showInstrumentation = value;
                OnPropertyChanged(nameof(ShowInstrumentation));
            }
        }

        /// <summary>
        /// The selection is still null while the constructor runs, so the RegistrationManager is
        /// built with a null selection and receives real ones through the Selection setter.
        /// Screen-capture mode swaps in a zoom hint for the default status detail.
        /// </summary>
        public DrawingViewModel(Mode mode, bool isModal, SelectionMode selectionMode)
        {
            Mode = mode;
            SelectionMode = selectionMode;
            LocationCommand = new ClickCommand(LocationHandler);
            Open3DCommand = new ClickCommand(Open3DHandler);
            Close3DCommand = new ClickCommand(Close3DHandler);
            RemoveCutGizmoCommand = new ClickCommand(() => {
                IsCutting = false;
                RemoveCutGizmo?.Invoke(this, EventArgs.Empty);
                UpdateVisibility();
            });
            RemoveMeasuringCommand = new ClickCommand(() => {
                IsMeasuring = false;
                RemoveMeasuring?.Invoke(this, EventArgs.Empty);
                UpdateVisibility();
            });
            ToggleFullScreenCommand = new ClickCommand(ToggleFullScreen);
            DrawingSelectionTappedCommand = new ClickCommand(x => DrawingSelectionClicked?.Invoke(this, EventArgs.Empty));
            DrawingTypeTappedCommand = new ClickCommand(x => DrawingTypeClicked?.Invoke(this, EventArgs.Empty));
            RetryCommand = new ClickCommand(Retry);
            ShowMeasureAxisCutSliderCommand = new ClickCommand(() => ShowMeasureAxisCutSlider = !ShowMeasureAxisCutSlider);
            IsModal = isModal;
            MapCache = ProjectCache.Instance.GetMapCache(ProjectID);
            UpdateFloatBarLabelText();
            ShowStatusLabel = true;
            Show3DView = false;
            StatusLabel = L.T("No location selected");
            if (Mode == Mode.ScreenCapture)
                StatusDetail = L.T("Select a location and then zoom to the desired section of the drawing.");
            SetupFreeBIM();
            RegistrationUtilities.FireAllOutboxes(clearErrorsAndLocks: false);
            // The callback refreshes visibility once the support check completes.
            AugmentedReality.IsSupported( (supported, reason) => {
                IsARSupported = supported;
                ARNotSupportedReason = reason;
                UpdateVisibility();
            });
            RegistrationManager = new RegistrationManager(ProjectID, Selection, RegistrationMode);
            RegistrationManager.IsBusyChanged += RegistrationManager_IsBusyChanged;
            RegistrationManager.RegistrationsChanged += RegistrationManager_RegistrationsChanged;
            RegistrationManager.Update();

            ProjectCache.Instance.ProjectConfiguration.StatusChanged += ProjectConfiguration_StatusChanged;
           
            FieldPushNotifications.SilentNotificationReceived += PushNotifications_SilentNotificationReceived;
        }

        /// <summary>
        /// Polygon colours depend on the registrations, so they are recomputed on each change.
        /// </summary>
        private void RegistrationManager_RegistrationsChanged(object sender, EventArgs e)
        {
            DispatchRegistrationChanged();
            OnPropertyChanged(nameof(IsLoadingRegistrations));

            UpdateDrawingPolygonColors();
        }

        private void RegistrationManager_IsBusyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsLoadingRegistrations));
        }

        /// <summary>
        /// Reacts only to field notifications, and only for the current registration mode; other
        /// modes ignore them. Form mode needs a checklist_typeid parameter holding a boxed int: a
        /// missing parameter returns early, and another type becomes null and skips the update.
        /// </summary>
        private void PushNotifications_SilentNotificationReceived(object sender, SilentNotification notification)
        {
            if (!(notification is FieldPushNotifications.FieldSilentNotification fieldNotification))
                return;

            switch (RegistrationMode)
            {
                case RegistrationMode.Task:
                    if (fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.TaskListCache) && 
                        fieldNotification.TryGetIDs("cachelist_ids", out List<int> taskListIDs))
                    {
                        RegistrationManager.UpdateRegistrations(taskListIDs);
                    }
                    break;
                case RegistrationMode.Form:
                    if (!fieldNotification.Parameters.TryGetValue("checklist_typeid", out var idObj))
                        return;
                    var checklistTypeID = idObj as int?;
                    if (fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.ChecklistListCache) && 
                        checklistTypeID != null && fieldNotification.TryGetIDs("cachelist_ids", out List<int> checklistListIDs))
                    {
                        RegistrationManager.UpdateRegistrations(checklistListIDs, checklistTypeID);
                    }
                    break;
                case RegistrationMode.InspectionPlan:
                case RegistrationMode.TestPlan:
                    // Inspection plans take IDs from task list cache updates under
                    // controlplan_itemid first, falling back to control plan registration list
                    // updates. If neither matches, UpdateRegistrations is called with the empty
                    // list.
                    List<int> controlPlanRegistrationIDs = new List<int>();
                    if (RegistrationMode == RegistrationMode.InspectionPlan &&
                        fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.TaskListCache) &&
                        fieldNotification.TryGetIDs("controlplan_itemid", out List<int> taskListAssociatedIDs))
                    {
                        controlPlanRegistrationIDs = taskListAssociatedIDs;
                    }
                    else if (fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.ControlPlanRegistrationListCache) && 
                             fieldNotification.TryGetIDs("cachelist_ids", out List<int> cachelistIDs))
                    {
                        controlPlanRegistrationIDs = cachelistIDs;
                    }

                    RegistrationManager.UpdateRegistrations(controlPlanRegistrationIDs);
                    break;
            }
        }

        /// <summary>
        /// Mirrors every subscription made in the constructor and in the cache setup methods.
        /// SetLocationMonitoring only stops monitoring when a drawing is selected, because of its
        /// first guard.
        /// </summary>
        protected override void DisposeViewModel()
        {
            ProjectCache.Instance.ProjectConfiguration.StatusChanged -= ProjectConfiguration_StatusChanged;
            FieldPushNotifications.SilentNotificationReceived -= PushNotifications_SilentNotificationReceived;
            RegistrationManager.IsBusyChanged -= RegistrationManager_IsBusyChanged;
            RegistrationManager.RegistrationsChanged -= RegistrationManager_RegistrationsChanged;
            RegistrationManager.Dispose();
            SetLocationMonitoring(false);
            
            if (drawingLinksCache != null)
            {
                drawingLinksCache.CacheChanged -= DrawingLinksCache_CacheChanged;
            }
            if (drawingMarkupsCache != null)
            {
                drawingMarkupsCache.CacheChanged -= DrawingMarkupsCache_CacheChanged;
            }
        }

        void Open3DHandler()
        {
            if (_Loaded3DBuilding != Selection?.Building?.ID)
                FreeModelData = null; // New building and free engine will reset
            // The flag is set before Opening3D is raised, so handlers already see the 3D state and
            // registration dispatch is updated.
            ShowingSecondaryView = true;
            Opening3D?.Invoke(this, EventArgs.Empty);
        }

        void Close3DHandler()
        {
            ShowingSecondaryView = false;
            Closing3D?.Invoke(this, EventArgs.Empty);

            // Registrations are reloaded after returning to 2D because they are hidden while the
            // secondary view is shown.
            RegistrationManager.Update();
        }
        
        /// <summary>
        /// A map needs no property files, so it is marked selected and tiles ready at once. With no
        /// connection it still shows the drawing error but goes on to create the provider. Outside
        /// infrastructure projects and location selection, the zone filter is dropped, and
        /// SetTileIsReady only loads zones on maps for infrastructure projects.
        /// </summary>
        private async Task SetMapData()
        {
            Rooms = null;
            Zones = null;
            DrawingSelected = true;
            ShowStatusLabel = !DrawingSelected;
            TileIsReady = true;
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
                SetDrawingError();

            provider = MapTilerTileProvider.Create(Selection.SelectedMapTypeItem.MapTypeInfo);
            ProviderChanged?.Invoke(this, provider);
            SetupDrawingLinksCache();

            // Screen-capture sessions do not change which map the project reopens with.
            if (Mode != Mode.ScreenCapture)
            {
                ProjectCache.Instance.Settings.ShowMap = true;
                ProjectCache.Instance.Settings.MapTypeMatchName = Selection.SelectedMapTypeItem.MatchName;
                ProjectCache.Instance.Settings.Save();
            }

            if (!UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure && Mode != Mode.SelectLocation)
            {
                RegistrationManager.RemoveZoneFromFilters();
            }

            UpdateLocation();
            OnPropertyChanged(nameof(DrawingLinks));
            OnPropertyChanged(nameof(ViewportMin));
            OnPropertyChanged(nameof(ViewportMax));
        }

        /// <summary>
        /// Runs as async void, so its own catch turns every failure into the drawing error. If the
        /// drawing cannot be loaded but a file is given, the selection is still built from the
        /// file, so Retry can find its DrawingID. On success IsBusy stays true until SetTileIsReady
        /// or an error clears it.
        /// </summary>
        public async void SetDrawingID(int drawingID, APP_FileStoreFile file)
        {
            IsBusy = true;
            try
            {
                var bimDrawing = await ProjectCache.Instance.Bim.LoadDrawingFromID(drawingID);
                if (bimDrawing == null)
                {
                    if(file != null)
                        Selection = BimSelection.From(file);
                    SetDrawingError();
                    return;
                }

                var selection = BimSelection.From(bimDrawing);
                selection.FileStoreFile = file;
                Selection = selection;
            }
            catch (Exception e)
            {
                SetDrawingError();
            }
        }

        /// <summary>
        /// Per-drawing state is reset before the null check, so a null selection leaves a cleared
        /// page that shows the status label. IsBusy is raised only when the project has drawings.
        /// </summary>
        private void SetDrawingData()
        {
            Rooms = null;
            Zones = null;
            DrawingSelected = Selection?.BimDrawing != null;
            ShowStatusLabel = !DrawingSelected;
            TileIsReady = false;
            Has3D = false;
            HasDrawingFailed = false;

            if (Selection == null)
                return;
            if (ProjectCache.Instance.Bim.HasDrawings == true)
                IsBusy = DrawingSelected;

            // These three async void loaders start without being awaited and run at the same time;
            // their results land on the Selection object when each finishes.
            GetDrawingProperties();
            SetupGridLinesGrid();
            SetupSnapping();

            // Saves the chosen building, drawing and level so the project reopens on them, unless
            // capturing a screenshot or UpdateSelectionSettings is false.
            if (Mode != Mode.ScreenCapture && UpdateSelectionSettings)
            {
                ProjectCache.Instance.Settings.BuildingBaseID = Selection?.Building?.BaseID ?? 0;
                ProjectCache.Instance.Settings.DrawingExternalID = Selection?.DrawingExternalID;
                ProjectCache.Instance.Settings.LevelExternalID = Selection?.LevelExternalID;
                ProjectCache.Instance.Settings.ShowMap = false;
                ProjectCache.Instance.Settings.Save();
            }

            UpdateLocation();
        }

        /// <summary>
        /// Property XML comes from one of two sources. If both files exist in the local drawing
        /// folder, they are read from disk. Otherwise they come from the drawing's cache path,
        /// using a cached DC2 manifest when available and the tile cache when not. Has3D is
        /// computed at the end on every path except the early returns.
        /// </summary>
        async void GetDrawingProperties()
        {
            if (Selection.BimDrawing == null)
                return;

			ShowStatusLabel = false;
			Show3DView = true;

            var basePath = DrawingUtilities.GetLocalDrawingPath(Selection.BimDrawing);
            var mapProperties = Path.Combine(basePath, "MapProperties.xml");
            var imageProperties = Path.Combine(basePath, "ImageProperties.xml");

            if (File.Exists(mapProperties) && File.Exists(imageProperties))
            {
                try
                {
                    var mapXML = XElement.Load(File.OpenRead(mapProperties));
                    var imageXML = XElement.Load(File.OpenRead(imageProperties));
                    // For levels with a height map, the height map properties are read from the
                    // level's own local folder, and a height map without a local path fails the
                    // drawing.
                    if (Selection.Level?.HasHeightMap() == true)
                    {
                        var heightMapPath = DrawingUtilities.GetLocalDrawingPath(Selection.Level);
                        var heightMapPropertiesPath = Path.Combine(heightMapPath, "HeightMapProperties.xml");

                        if (File.Exists(heightMapPropertiesPath))
                        {
                            var heightMapXML = XElement.Load(File.OpenRead(heightMapPropertiesPath));
                            Selection.HeightMap = new InfrastructureHeightMap(heightMapXML, heightMapPath);
                        }

                        if (string.IsNullOrEmpty(Selection.HeightMap.LocalPath))
                        {
                            SetDrawingError();
                            CrashReporting.ReportError("Heightmap LocalPath is missing");
                            return;
                        }
                    }

                    SetTileProvider(mapXML, imageXML, "file://" + basePath);
                }
                catch (Exception e)
                {
                    // Deleting the local XML files makes the next attempt fall through to the
                    // download branch instead of failing on the same files.
                    CrashReporting.ReportError(e);
                    //Delete potentially corrupted caches
                    try
                    {
                        File.Delete(mapProperties);
                        File.Delete(imageProperties);
                    }
                    catch
                    {
                        // ignored
                    }

                    SetDrawingError();
                }
            }
            else
            {
                // URLs are upgraded with HTTPSify. The height map properties URL carries a
                // client=true query and is only requested for levels that report a height map.
                string cachePath = Selection.BimDrawing.Geometry.CachePath.HTTPSify();
                mapProperties = cachePath + "/MapProperties.xml";
                imageProperties = cachePath + "/ImageProperties.xml";
                string heightMapProperties = (Selection.Level?.CachePath).HTTPSify() + "/HeightMapProperties.xml?client=true";

                var urls = new List<string>
                {
                    mapProperties,
                    imageProperties
                };
                if (Selection.Level?.HasHeightMap() == true)
                {
                    urls.Add(heightMapProperties);
                }

                // An empty cache path means the drawing has no rendered content, which is reported
                // with its own message.
                if (string.IsNullOrEmpty(cachePath))
                {
                    SetDrawingError(L.T("The drawing is empty"));
                    return;
                }

                try
                {
                    // The manifest URL is the cache path plus ".xml". It is only used when DC2
                    // rendering is enabled and the manifest is already in the data cache. A
                    // manifest that fails to load leaves getViaHttpFromDisk true, so the XML route
                    // is tried.
                    var drawingManifestURL = cachePath + ".xml";
                    var getViaHttpFromDisk = true;

                    if (DC2Utilities.CanShowDC2 && DataCache.Instance.Contains(drawingManifestURL))
                    {
                        var (success, manifest) = DC2Render.LoadDC2Manifest(DataCache.Instance.GetLocalFilePath(drawingManifestURL));
                        if (success)
                        {
                            getViaHttpFromDisk = false;
                            SetTileProvider(manifest.Tilemap, manifest.UV, cachePath);
                        }
                    }

                    if (getViaHttpFromDisk)
                    {
                        List<DataCache.StreamResult> results = await TileCache.Instance.GetOrDownload(urls);
                        // First throws when a URL is missing from the results; the catch below
                        // turns that into the drawing error.
                        XElement mapXML = XElement.Load(results.First(s => s.Url == mapProperties).Stream);
                        XElement imageXML = XElement.Load(results.First(s => s.Url == imageProperties).Stream);

                        if (Selection.Level?.HasHeightMap() == true)
                        {
                            var heightMapXML = XElement.Load(results.First(s => s.Url == heightMapProperties).Stream);
                            Selection.HeightMap = new InfrastructureHeightMap(heightMapXML);

                            // The height map image is fetched separately; its local path is
                            // required to sample heights, so an empty path fails the drawing.
                            var result = await TileCache.Instance.GetOrDownload(
                                Selection.HeightMap.GetHeightMapUrl(Selection.Level)
                            );
                            if (string.IsNullOrEmpty(result.LocalPath))
                            {
                                SetDrawingError();
                                CrashReporting.ReportError("Heightmap LocalPath is missing");
                                return;
                            }

                            Selection.HeightMap.LocalPath = result.LocalPath;
                        }

                        SetTileProvider(mapXML, imageXML, cachePath);
                    }
                }
                catch (Exception e)
                {

                    SetDrawingError();
                }
            }

            // Example: a building with 3D content and an unplaced level still gets Has3D true if a
            // height map was loaded; without 3D content in the building it is false either way.
            Has3D = (Selection.Building?.Contains3D == true
                    && (Selection.Level?.IsPlaced() == true || Selection.HeightMap != null)
            );
        }

        /// <summary>
        /// Selection is checked again after the download because it can be cleared meanwhile; the
        /// parsed grid is stored on whichever selection is current then.
        /// </summary>
        async void SetupGridLinesGrid()
        {
            if (Selection.BimDrawing == null)
                return;

            MemoryStream gridLinesStream = await Utilities.LocationUtilities.GetOrDownloadGridLinesAsync(Selection.BimDrawing);
            if (Selection != null)
            {
                Selection.GridLinesGrid2 = await Utilities.LocationUtilities.GetGridLines(gridLinesStream);
            }
        }

        /// <summary>
        /// A parse failure removes the cached snapping file, so the next load downloads it again
        /// instead of failing on the same data.
        /// </summary>
        async void SetupSnapping()
        {
            if (Selection.BimDrawing == null)
                return;

            MemoryStream snappingStream = await Utilities.LocationUtilities.GetOrDownloadSnappingAsync(Selection.BimDrawing);
            if (Selection != null)
            {
                try
                {
                    Selection.SnapLookup = SnapLookup.GetSnapLookup(snappingStream);
                }
                catch (Exception e)
                {
                    var snappingUrl = Utilities.LocationUtilities.GetSnapDownloadUrl(Selection.BimDrawing);
                    CrashReporting.ReportError(e, "Failed to parse snapping file: " + snappingUrl);
                    //Delete potentially corrupted caches
                    TileCache.Instance.Remove(snappingUrl);
                }
            }
        }

        /// <summary>
        /// A null message lets GetErrorText choose the default text. Clearing IsBusy while
        /// TileIsReady stays false is what makes ShowRetryButton true.
        /// </summary>
        public void SetDrawingError(string message = null)
        {
            IsBusy = false;
            ShowStatusLabel = true;
            HasDrawingFailed = true;
            Show3DView = false;
            StatusDetail = null;
            StatusLabel = CalbedexUtil.GetErrorText(message);
            PageStatusBackgroundColor = CalbedexColors.White;
        }

        /// <summary>
        /// The provider is assigned before the caches are set up and before the scale check, which
        /// reads provider.Max. The scale check returns a Task that is not awaited.
        /// </summary>
        void SetTileProvider(XElement mapXML, XElement imageXML, string baseUrl)
        {
            provider = ZoomifyTileProvider.CreateFromProperties(baseUrl, mapXML, imageXML);
            ProviderChanged?.Invoke(this, provider);
            SetupDrawingLinksCache();
            SetupDrawingMarkupsCache();
            UpdateDrawingScaleForOldPDFs();
        }

        /// <summary>
        /// Same steps as the XML overload, with the provider built from DC2 manifest data.
        /// </summary>
        void SetTileProvider(TilemapMetaData metaData, AABS uv, string baseUrl)
        {
            provider = ZoomifyTileProvider.CreateFromProperties(metaData, uv, baseUrl);
            ProviderChanged?.Invoke(this, provider);
            SetupDrawingLinksCache();
            SetupDrawingMarkupsCache();
            UpdateDrawingScaleForOldPDFs();
        }

        /// <summary>
        /// Called once the view has tiles. Zones need the provider, and rooms are awaited for
        /// drawings. In map view, zones load only for infrastructure projects. A BimSingle
        /// selection jumps straight into 3D. Any exception, including the FAILED room fetch
        /// rethrown by GetRoomsAsync, becomes the drawing error.
        /// </summary>
        public async void SetTileIsReady()
        {
            try
            {
                if (Selection.LocationType != LocationType.MapView)
                {
                    GetZones();
                    OnPropertyChanged(nameof(Zones));
                    await GetRoomsAsync(Selection.BimDrawing.ExternalID);
                }
                else if (UserCache.Instance.ProjectItemCache.CurrentProject.IsInfrastructure)
                {
                    GetZones();
                    OnPropertyChanged(nameof(Zones));
                }

                TileIsReady = true;
                IsBusy = false;
                if (Selection.LocationType == LocationType.BimSingle)
                {
                    ShowingSecondaryView = true;
                    Opening3D?.Invoke(this, EventArgs.Empty);
                }

                // Location monitoring is started once per page, the first time tiles become ready
                // before permission has been requested.
                if (!HasRequestedPermission)
                {
                    SetLocationMonitoring(true);
                }

                UpdateVisibility();
            }
            catch(Exception e)
            {
                SetDrawingError();
            }
        }

        /// <summary>
        /// File-store drawings are reloaded by drawing ID through SetDrawingID, which replaces the
        /// selection. Other drawings re-run SetDrawingData on the same selection. Selection must
        /// not be null.
        /// </summary>
        void Retry()
        {
            if (Selection.FileStoreFile?.DrawingID != null)
            {
                SetDrawingID(Selection.FileStoreFile.DrawingID.Value, Selection.FileStoreFile);
            }
            else
            {
                SetDrawingData();
            }
        }

        /// <summary>
        /// The current selection is saved before it is replaced, so PopSelection can return to it.
        /// </summary>
        public void PushSelection(BimSelection selection)
        {
            navigationStack.Add(Selection);
            Selection = selection;
            UpdateVisibility();
        }

        /// <summary>
        /// With an empty stack the selection is left as it is and only visibility is refreshed.
        /// </summary>
        public void PopSelection()
        {
            var lastSelection = navigationStack.LastOrDefault();
            if (lastSelection != null)
            {
                Selection = lastSelection;
                navigationStack.Remove(lastSelection);
            }
            UpdateVisibility();
        }

        public void ResetSelectionStack()
        {
            navigationStack = new List<BimSelection>();
            UpdateVisibility();
        }

        private void ProjectConfiguration_StatusChanged(object sender, bool failed)
        {
            OnPropertyChanged(nameof(IsLoadingRegistrations));
        }

        /// <summary>
        /// No event is raised when there is neither a BIM drawing nor a map to draw registrations
        /// on.
        /// </summary>
        void DispatchRegistrationChanged()
        {
            if (Selection?.BimDrawing == null && Selection?.LocationType != LocationType.MapView)
                return;

            RegistrationsChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<RegistrationSign> GetRegistrationItems()
            => RegistrationManager.GetRegistrationItems();

        public List<CaptureSiteWalkLineResult> GetSiteWalkRegistrationItems()
            => RegistrationManager.GetSiteWalkItems();

        /// <param name="tapPosition">The position to generate nearest registration items from</param>
        public (List<DrawingCalloutItem> registrations, List<DrawingCalloutItem> rooms, List<DrawingLinkDrawingCalloutItem> drawingLinks, List<DrawingCalloutItem> zones, List<GisDrawingCalloutItem> gisGroups)
            GetCalloutListItems(Double2 tapPosition, DrawingTileMapView tileMapView)
        {
            var nearests = new List<DrawingCalloutItem>();
            var linkDrawingItems = new List<DrawingLinkDrawingCalloutItem>();
            var gisItems = new List<GisDrawingCalloutItem>();

            if (Selection?.SelectedGisGroups != null)
            {
                gisItems.AddRange(Selection.SelectedGisGroups.Select(gisGroup => new GisDrawingCalloutItem(gisGroup)));
            }

            if (Selection.Room != null && !IsSoldUnitProject)
            {
                nearests.Add(new RoomDrawingCalloutItem(Selection.Clone()));
            }

            // With a Room link type, zones are not offered. With a ZoneLayer link type, only zones
            // on the filter's layer are kept.
            var (linkType, _, zoneLayer) = FieldChecklistUtilities.GetLocationLinkType(RegistrationManager.ChecklistFilter);
            if (Selection?.Zones != null && linkType != LocationLinkTypeEnum.Room && !IsSoldUnitProject)
            {
                // Zone names are de-duplicated and each resolves to its first matching zone; names
                // that resolve to nothing, or are excluded by layer, are dropped.
                nearests.AddRange(
                    Selection.Zones
                        .Distinct()
                        .Select(zoneName =>
                        {
                            var (zones, layer) = ProjectCache.Instance.ProjectConfiguration.GetZones(zoneName);
                            var zone = zones.FirstOrDefault();

                            if (linkType == LocationLinkTypeEnum.ZoneLayer && layer?.ID != zoneLayer?.ID)
                                return null;

                            return zone == null ? null : new ZoneDrawingCalloutItem(zone, layer);
                        })
                        .Where(z => z != null)
                );
            }

            var (registrations, forms) = GetRegistrationDrawingCalloutItems(tapPosition, tileMapView);

            // Drawing links are only offered outside location selection and sold-unit projects,
            // using the same nearest-to-tap rule as registrations.
            if (drawingLinksCache != null && Mode != Mode.SelectLocation && !IsSoldUnitProject)
            {
                linkDrawingItems = DrawingUtilities.GetNearestRegistrations(drawingLinksCache.Links, tapPosition, tileMapView, Selection)
                                            .Select(d => new DrawingLinkDrawingCalloutItem(d))
                                            .ToList();
            }

            return (registrations, nearests, linkDrawingItems, forms, gisItems);
        }

        public (List<DrawingCalloutItem>, List<DrawingCalloutItem>)
            GetRegistrationDrawingCalloutItems(Double2 tapPosition, DrawingTileMapView tileMapView)
                => RegistrationManager.GetNearestRegistrations(tapPosition, tileMapView, GetCalloutMoreCommand);

        /// <summary>
        /// Only task and capture callouts get a "more" command, which raises their event; any other
        /// item gets null.
        /// </summary>
        public ICommand GetCalloutMoreCommand(object item)
        {
            switch (item)
            {
                case TaskDrawingCalloutItem task:
                    return new ClickCommand(() => TaskReplyClicked?.Invoke(this, task));

                case CaptureDrawingCalloutItem capture:
                    return new ClickCommand(() => CaptureAddClicked?.Invoke(this, capture));
            }

            return null;
        }

        public int GetCount(DrawingHierarchyItem item)
            => RegistrationManager.GetCount(item);

        public void UpdateDrawingPolygonColors()
            => FieldChecklistUtilities.UpdateDrawingPolygonColors(RegistrationManager, Rooms, Zones);

        /// <summary>
        /// Form mode uses checklists and test and inspection plans use control plan registrations;
        /// every other mode returns all nulls. Example: count 1 returns that checklist's ID and the
        /// singular text; count 3 returns a null ID and "Room already contains 3 checklists of type
        /// X".
        /// </summary>
        public (LocationLinkTypeEnum? linkType, int? alreadyLinkedChecklistCount, int? alreadyLinkedChecklistID, string locationName, string chosenLocationFormattedString) GetLinkedChecklistsDetails()
        {
            APP_Zone zone = null;
            LocationLinkTypeEnum? linkType = null;
            ChecklistTemplate chosenChecklistTemplate = null;
            int? alreadyLinkedChecklistCount = null;
            int? alreadyLinkedChecklistID = null;
            string chosenLocationFormattedString = null;

            if (RegistrationManager.Mode == RegistrationMode.Form)
            {
                List<ChecklistCompactItem> alreadyLinkedChecklists;
                (linkType, alreadyLinkedChecklists, chosenChecklistTemplate, zone) =
                    FieldChecklistUtilities.GetLinkedChecklists(RegistrationManager.Checklists, RegistrationManager.ChecklistFilter, Selection);
                alreadyLinkedChecklistCount = alreadyLinkedChecklists.Count;
                alreadyLinkedChecklistID = alreadyLinkedChecklistCount == 1 ? alreadyLinkedChecklists.First().ID : (int?)null;
            }
            else if (RegistrationManager.Mode == RegistrationMode.TestPlan ||
                     RegistrationManager.Mode == RegistrationMode.InspectionPlan)
            {
                List<ControlPlanRegistrationCompactItem> alreadyLinkedChecklists;
                (linkType, alreadyLinkedChecklists, chosenChecklistTemplate, zone) =
                    FieldChecklistUtilities.GetLinkedChecklists(RegistrationManager.ControlPlanRegistrations, RegistrationManager.ControlPlanRegistrationFilter, Selection);
                alreadyLinkedChecklistCount = alreadyLinkedChecklists.Count;
                alreadyLinkedChecklistID = alreadyLinkedChecklistCount == 1 ? alreadyLinkedChecklists.First().ID : (int?)null;
            }
            else
            {
                return (linkType, alreadyLinkedChecklistCount, alreadyLinkedChecklistID, null, null);
            }

            var chosenLocationString = chosenChecklistTemplate?.Name;
            if (linkType != null)
            {
                switch (linkType)
                {
                    case LocationLinkTypeEnum.Room:
                        chosenLocationFormattedString = alreadyLinkedChecklistCount == 1
                            ? string.Format(L.T("Room already contains a checklist of type {0}"), chosenLocationString)
                            : string.Format(L.T("Room already contains {0} checklists of type {1}"), alreadyLinkedChecklistCount, chosenLocationString);
                        return (linkType, alreadyLinkedChecklistCount, alreadyLinkedChecklistID, Selection?.Room?.GetDisplayName(), chosenLocationFormattedString);

                    case LocationLinkTypeEnum.ZoneLayer:
                        chosenLocationFormattedString = alreadyLinkedChecklistCount == 1
                            ? string.Format(L.T("Zone already contains a checklist of type {0}"), chosenLocationString)
                            : string.Format(L.T("Zone already contains {0} checklists of type {1}"), alreadyLinkedChecklistCount, chosenLocationString);
                        return (linkType, alreadyLinkedChecklistCount, alreadyLinkedChecklistID, zone?.Name, chosenLocationFormattedString);
                }
            }
            return (linkType, alreadyLinkedChecklistCount, alreadyLinkedChecklistID, null, null);
        }

        public void Update3DPosition()
        {
            CubeReady?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The map position is lifted to 3D, then adjusted by the height map if present. A known
        /// level elevation replaces Y, and the camera offset is added last. Example: elevation 12.0
        /// and offset 1.6 give Y = 13.6.
        /// </summary>
        public Double3 Get3DPosition(Double2 mapPosition)
        {
            var position = Selection.Mapping.To3D(mapPosition);

            if (Selection.HeightMap != null)
                position = Selection.HeightMap.GetPosition(position);

            if (Selection.Level != null)
            {
                if (Selection.Level.Elevation != null)
                    position.Y = Selection.Level.Elevation.Value; // The level selected overrides the 3D height of the map position.
                position.Y += Selection.Level.CameraOffset;
            }

            return position;
        }

        /// <summary>
        /// Inverse of the mapping used in Get3DPosition; height map and level adjustments are not
        /// undone.
        /// </summary>
        public Double2 Get2DPosition(Double3 position)
        {
            return Selection.Mapping.To2D(position);
        }

        /// <summary>
        /// Element name, unique ID and properties are cleared first, so a failed lookup leaves no
        /// stale details from the previous element. Properties are filled only when the 3D model's
        /// element directory is known and exactly one entry matches.
        /// </summary>
        public void SetElement(int elementID)
        {
            Selection.ElementID = elementID;
            Selection.ElementName = null;
            Selection.ElementUniqueID = null;
            Selection.ElementProperties = null;
            if (FreeModelData?.ElementsDirName != null)
            {
                if (Selection.ElementID != elementID)
                {
                    CrashReporting.ReportError($"Element IDs do not match. Selection.ElementID: {Selection.ElementID}, elementID: {elementID}");
                }
                var propertyInfos = LuceneElementBase.GetBimElementProperties(FreeModelData.ElementsDirName, elementID,
                    CrashReporting.ReportError, false);
                // A null result returns without a report; zero or several entries are reported and
                // leave the properties empty.
                if (propertyInfos == null)
                    return;
                if (!propertyInfos.Any() || propertyInfos.Count > 1)
                {
                    CrashReporting.ReportError((propertyInfos.Any() ? "Duplicate element entires": "Missing properties" ) + " for elementID " + elementID);
                    return;
                }

                var propertyInfo = propertyInfos.Single();
                Selection.ElementProperties = Utilities.BimUtilities.GetBimElementPropertiesFromViewElementUI(propertyInfo);
                Selection.ElementName = propertyInfo.Name;
                Selection.ElementUniqueID = propertyInfo.UniqueID;
            }
        }

        /// <summary>
        /// Clears the highlight on every polygon and removes the room from the selection.
        /// </summary>
        public void DeselectRoom()
        {
            Rooms?.ForEach(room => room.Selected = false);
            Selection?.Update(null as LuceneRoom);
        }

        /// <summary>
        /// The polygon is highlighted only in 2D; in 3D the selection still records the room.
        /// </summary>
        public void SelectRoom(RoomDrawingPolygon roomDrawingPolygon)
        {
            if (roomDrawingPolygon != null)
            {
                roomDrawingPolygon.Selected = !ShowingSecondaryView;
                Selection.Update(roomDrawingPolygon.LuceneRoom);
            }
        }

        /// <summary>
        /// Online after a successful full download: room directories give SUCCESS, none give
        /// UNSUCCESSFULL. Online without such a download, or offline: directories give SUCCESS, a
        /// building with no rooms gives UNSUCCESSFULL, anything else FAILED. Selection.Building
        /// must be non-null on those paths.
        /// </summary>
        private RoomFetchAttemptEnum ValidRoomFetch(List<string> roomPropertiesDir, bool successfulFullDownloadAttempt)
        {
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                if (successfulFullDownloadAttempt == false)
                {
                    if (roomPropertiesDir != null && roomPropertiesDir.Any())
                        return RoomFetchAttemptEnum.SUCCESS;

                    if (!ProjectCache.Instance.Bim.BuildingHasRooms(Selection.Building.BaseID))
                        return RoomFetchAttemptEnum.UNSUCCESSFULL;

                    return RoomFetchAttemptEnum.FAILED;
                }

                if (roomPropertiesDir != null && roomPropertiesDir.Any())
                    return RoomFetchAttemptEnum.SUCCESS;
            
                return RoomFetchAttemptEnum.UNSUCCESSFULL;
            }
            else
            {
                if (roomPropertiesDir != null && roomPropertiesDir.Any())
                    return RoomFetchAttemptEnum.SUCCESS;
            
                if (!ProjectCache.Instance.Bim.BuildingHasRooms(Selection.Building.BaseID))
                    return RoomFetchAttemptEnum.UNSUCCESSFULL;

                return RoomFetchAttemptEnum.FAILED;
            }
        }

        private async Task GetRoomsAsync(string drawingExternalID)
        {
            // Without a level there is nothing to load, so Rooms stays null.
            if (Selection.Level != null)
            {
                // Runs on the thread pool, so Rooms is assigned off the main thread and
                // RoomsLoaded is posted back to it.
                await Task.Run(async () =>
                {
                    List<string> roomPropertiesDir = null;
                    var successfulFullDownloadAttempt = false;
                    var cacheHasRooms = Selection.BuildingData.Rooms?.Any(x => x.HasRooms) ?? false;

                    try
                    {
                        roomPropertiesDir = Loader.GetAllRoomsPropertiesDirForOfflineBuilding(Selection.BuildingBaseID);
                        var roomsMissing = cacheHasRooms && (roomPropertiesDir == null || !roomPropertiesDir.Any());
                        // Example: a FAILED fetch last tried at 10:00 UTC is retried by a call at
                        // 10:20, but not by one at 10:10.
                        var retryFailedFetch = RoomsLastUpdateAttempt.AddMinutes(15) < DateTime.UtcNow && _fetchAttemptEnum == RoomFetchAttemptEnum.FAILED;

                        // A download happens only online and only when forced, when the cache says
                        // the building has rooms but none are on disk, or when a failed fetch is
                        // due for retry.
                        if (DependencyServiceFactory.AppUtils.IsInternetAvailable() && (UpdateRooms || roomsMissing || retryFailedFetch))
                        {
                            successfulFullDownloadAttempt = await OfflineUtilities.DownloadDrawingRoomsAsync(drawingExternalID, Selection.BuildingBaseID);
                            roomPropertiesDir = Loader.GetAllRoomsPropertiesDirForOfflineBuilding(Selection.BuildingBaseID);
                            SetRoomsLastUpdateAttempt();
                        }

                        // These are set before validation, so even a FAILED fetch counts as
                        // finished for CheckForLatestRooms.
                        UpdateRooms = false;
                        IsFinishedDownloadingRooms = true;
                        _fetchAttemptEnum = ValidRoomFetch(roomPropertiesDir, successfulFullDownloadAttempt);
                        if (_fetchAttemptEnum == RoomFetchAttemptEnum.FAILED)
                        {
                            // The throw reaches the catch below, which logs the parameters and
                            // rethrows to SetTileIsReady, where it becomes the drawing error.
                            throw new Exception($"Failed to Fetch Rooms");
                        }

                        if (_fetchAttemptEnum == RoomFetchAttemptEnum.UNSUCCESSFULL)
                        {
                            return;
                        }

                        // Without a room-to-site transform for this level, no polygons are built
                        // and Rooms stays null.
                        var room2SiteTransform = Selection.BuildingData.GetRoom2Site(Selection.Level.ID);
                        if (room2SiteTransform != null)
                        {
                            var mapped2D3D = new Mapping2D3D(room2SiteTransform);
                            var allRoom = new List<LuceneRoom>();
                            // Rooms are gathered only for a level with a known elevation;
                            // otherwise the list is empty and no polygons are shown.
                            if (Selection.Level.Elevation != null)
                            {
                                allRoom.AddRange(Common.Utilities.RoomUtilities.GetAllLuceneRoomForLevel(
                                    Selection.BuildingBaseID,
                                    Selection.Level.Elevation.Value
                                     ));
                            }

                             // Each polygon is marked selected when its unique ID matches the room
                             // already on the selection, so a selection restored from settings
                             // stays highlighted.
                             Rooms = allRoom.Select(room => new RoomDrawingPolygon(room, provider, Selection.Mapping, mapped2D3D)
                            {
                                Selected = Selection?.Room?.UniqueID == room.UniqueID
                            }).ToList();

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                RoomsLoaded?.Invoke(this, EventArgs.Empty);
                            });

                            UpdateDrawingPolygonColors();
                        }
                    }
                    catch (Exception e)
                    {
                        var roomsPropertiesDirString = roomPropertiesDir == null ? "null" : roomPropertiesDir.Count.ToString();
                        var propertyDirElements = new StringBuilder($"roomPropertiesDir Elements: \n");
                        if (roomPropertiesDir != null)
                        {
                            for (int i = 0; i < roomPropertiesDir.Count; i++)
                            {
                                propertyDirElements.AppendFormat("{0}: {1} \n", $"[{i}]", roomPropertiesDir[i] ?? "");
                            }
                        }

                        CrashReporting.ReportError(e,
                            $"GetRoomsAsync failed with these parameters:\n " +
                            $"UpdateRooms = {UpdateRooms}, successfulFullDownloadAttempt = {successfulFullDownloadAttempt}, Has Internet = {DependencyServiceFactory.AppUtils.IsInternetAvailable()}, cacheHasRooms = {cacheHasRooms},  roomPropertiesDir = {roomsPropertiesDirString}, {propertyDirElements.ToString()}");

                        throw;
                    }
                });
            }
        }

        /// <summary>
        /// Highlights only in 2D, and replaces the selection's zones with the given list.
        /// </summary>
        public void SelectZones(List<ZoneDrawingPolygon> zones)
        {
            if (zones != null)
            {
                zones.ForEach(z => z.Selected = !ShowingSecondaryView);
                Selection.Update(zones?.Select(z => z.Zone).ToList());
            }
        }

        /// <summary>
        /// Casting null to List&lt;APP_Zone&gt; picks the zone overload of Update, which clears the
        /// selected zones.
        /// </summary>
        public void DeselectZones()
        {
            Zones?.ForEach(zone => zone.Selected = false);
            Selection?.Update(null as List<APP_Zone>);
        }

        /// <summary>
        /// Zones whose polygon cannot be built against the current provider are dropped. A zone is
        /// marked selected when its name is among the selection's zone names. ZonesLoaded is posted
        /// to the main thread.
        /// </summary>
        void GetZones()
        {
            var zones = ProjectCache.Instance.ProjectConfiguration?.GetZonesOnDrawing(Selection);
            Zones = zones?.Select(zone => (zone, Models.ZoneDrawingPolygon.GetPolygon(zone, provider, Selection)))
                .Where(tuple => tuple.Item2 != null)
                .Select(tuple => new ZoneDrawingPolygon(tuple.zone, tuple.Item2)
                {
                    Selected = Selection.Zones?.Contains(tuple.zone.Name) ?? false
                }).ToList();

            Device.BeginInvokeOnMainThread(() => { ZonesLoaded?.Invoke(this, EventArgs.Empty); });

            UpdateDrawingPolygonColors();
        }

        public void UpdateFloatBarLabelText()
        {
            DrawingBreadcrumb = DrawingUtilities.GetFormattedDrawingBreadCrumb(Selection);
            DrawingName = Selection?.Drawing?.Name;
        }

        /// <summary>
        /// The computed flags raise no change events of their own, so every state change that feeds
        /// them must call this. A new computed flag bound in the view needs its name added here.
        /// </summary>
        public void UpdateVisibility()
        {
            OnPropertyChanged(nameof(Show3DButton));
            OnPropertyChanged(nameof(Show3DFilterButton));
            OnPropertyChanged(nameof(ShowFullScreenButton));
            OnPropertyChanged(nameof(ShowingMap));
            OnPropertyChanged(nameof(ShowCloseButton));
            OnPropertyChanged(nameof(ShowMoreButton));
            OnPropertyChanged(nameof(ShowRemoveCutButton));
            OnPropertyChanged(nameof(EnableRegistrationFilterButton));
            OnPropertyChanged(nameof(ShowRetryButton));
            OnPropertyChanged(nameof(ShowFilterButton));
            OnPropertyChanged(nameof(ShowLocationButton));
            OnPropertyChanged(nameof(EnableLocationButton));
            OnPropertyChanged(nameof(ShowAugmentedRealityButton));
            OnPropertyChanged(nameof(EnableAugmentedRealityButton));
            OnPropertyChanged(nameof(Enable3DFilterButton));
            OnPropertyChanged(nameof(ShowScreenshotButton));
            OnPropertyChanged(nameof(Show3DScreenshotButton));
            OnPropertyChanged(nameof(ShowDrawingName));
            OnPropertyChanged(nameof(ShowMeasure3DButton));
            OnPropertyChanged(nameof(ShowMeasureAxisButton));
            OnPropertyChanged(nameof(ShowMeasureCutButton));
            OnPropertyChanged(nameof(MeasureCutIcon));
            OnPropertyChanged(nameof(ShowRemoveMeasure3DButton));
            OnPropertyChanged(nameof(ShowRemoveMeasure2DButton));
            OnPropertyChanged(nameof(ShowBackButton));
            OnPropertyChanged(nameof(ShowClose2DButton));
            OnPropertyChanged(nameof(ShowStatus3DLabel));
            OnPropertyChanged(nameof(ShowDrawingTypeButton));
            OnPropertyChanged(nameof(ShowDrawingButton));
            OnPropertyChanged(nameof(EnableStatusBar));
            OnPropertyChanged(nameof(IsMeasuring3D));
            OnPropertyChanged(nameof(DrawingLinks));
            OnPropertyChanged(nameof(IsLoadingRegistrations));
            OnPropertyChanged(nameof(ShowMeasure2DButton));
        }

        /// <summary>
        /// If the engine becomes ready while the 3D view is already requested, Opening3D is raised
        /// again so the view can open it now.
        /// </summary>
        public void FreeEngineReady(bool ready)
        {
            FreeModeSupported = ready;
            if (ready && ShowingSecondaryView)
            {
                Opening3D?.Invoke(this, EventArgs.Empty);
            }
            UpdateVisibility();
        }

        public void ToggleFullScreen()
        {
            ShowingFullScreen = !ShowingFullScreen;
            UpdateVisibility();
            ToggledFullScreen?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reloads when forced, when another building is selected, or when no model is loaded. The
        /// building ID is recorded before the load, and an error resets it to -1 so the next call
        /// retries. A reused model raises FreeViewerReady with false and a fresh load with true.
        /// </summary>
        public void LoadFreeViewer(bool force = false)
        {
            if (force || Selection.Building.ID != _Loaded3DBuilding || FreeModelData == null)
            {
                _Loaded3DBuilding = Selection.Building.ID;
                Loader.Load(Selection.BuildingBaseID, lmd =>
                {
                    FreeModelData = lmd;
                    FreeViewerReady?.Invoke(this, true);
                    UpdateVisibility();
                }, err =>
                {
                    UpdateVisibility();
                    _Loaded3DBuilding = -1;
                    LoadFreeViewerFailed?.Invoke(this, EventArgs.Empty);
                });
            }
            else if(FreeModelData != null)
            {
                FreeViewerReady?.Invoke(this, false);
            }
        }

        /// <summary>
        /// The next LoadFreeViewer call will reload even for the same building.
        /// </summary>
        public void ResetLoadedBuilding()
        {
            _Loaded3DBuilding = -1;
        }

        public void CancelDownload()
        {
            Loader.RequestAbort(Selection.BuildingBaseID);
        }

        /// <summary>
        /// Colours already stored on the selection win. Otherwise the peeled unique IDs are looked
        /// up in the model's element index and the colours are stored back on the selection. No
        /// IDs, no index, or a null lookup give an empty list.
        /// </summary>
        public List<int> GetPeeledColors()
        {
            if (Selection.PeeledColors?.Any() == true)
            {
                return Selection.PeeledColors;
            }
            else if (Selection.PeeledUniqueIDs == null || !Selection.PeeledUniqueIDs.Any() ||
                     string.IsNullOrWhiteSpace(FreeModelData?.ElementsDirName))
            {
                return new List<int>();
            }

            var peeledElements = LuceneAccess.GetElements(FreeModelData.ElementsDirName,
                Selection.PeeledUniqueIDs, "", false);
            if (peeledElements == null)
                return new List<int>();

            var peeledColors = peeledElements.Select(e => e.RenderColor).ToList();
            Selection.PeeledColors = peeledColors;
            return peeledColors;
        }

        /// <summary>
        /// A positive ElementID is returned as it is. Otherwise the unique ID is resolved through
        /// the element index and the result is stored as ElementID; 0 is returned when it cannot be
        /// resolved.
        /// </summary>
        public int GetElementColor()
        {
            if (Selection.ElementID > 0)
            {
                return Selection.ElementID;
            }
            
            if (string.IsNullOrWhiteSpace(Selection.ElementUniqueID) ||
                string.IsNullOrWhiteSpace(FreeModelData?.ElementsDirName))
            {
                return 0;
            }

            var element = LuceneAccess.GetElements(FreeModelData.ElementsDirName,
                new List<string> { Selection.ElementUniqueID }, "", false)
                ?.FirstOrDefault() ;
            var value = element?.ElementID ?? 0;
            Selection.ElementID = value;
            return value;
        }

        /// <summary>
        /// Only Free BIM mode opens the model without a drawing. If drawings are unknown or absent
        /// while the BIM cache is updating, the page stays busy and waits for one CacheChanged.
        /// </summary>
        void SetupFreeBIM()
        {
            if (Mode != Mode.FreeBim)
                return;
            if (ProjectCache.Instance.Bim.HasDrawings == null || ProjectCache.Instance.Bim.HasDrawings == false)
            {
                if (ProjectCache.Instance.Bim.Updating)
                {
                    IsBusy = true;
                    ProjectCache.Instance.Bim.CacheChanged += BimOnCacheChanged;
                    return;
                }
            }
            OpenFreeBIM();
        }

        /// <summary>
        /// Unsubscribing first makes this a one-shot handler.
        /// </summary>
        void BimOnCacheChanged(object sender, EventArgs eventArgs)
        {
            ProjectCache.Instance.Bim.CacheChanged -= BimOnCacheChanged;
            IsBusy = false;
            OpenFreeBIM();
        }

        /// <summary>
        /// Acts only when HasDrawings is exactly false; null does nothing. A Free BIM selection
        /// opens in full-screen 3D with a "no levels" notice. If no selection can be made and none
        /// exists, a "no buildings" notice is shown instead.
        /// </summary>
        void OpenFreeBIM()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (ProjectCache.Instance.Bim.HasDrawings == false)
                {
                    StatusDetail = null;
                    var selection = BimSelection.CreateFreeBIM();
                    if (selection != null)
                        Selection = selection;
                    if (Selection != null)
                    {
                        Open3DHandler();
                        ShowingFullScreen = true;
                        Show3DView = true;
                        ShowStatusLabel = true;
                        StatusLabel = L.T("No levels");
                        StatusDetail = L.T("Ask the project administrator to add levels via the web interface.");
                    }
                    else
                    {
                        StatusLabel = L.T("No buildings");
                        StatusDetail = L.T("Ask the project administrator to add buildings via the web interface.");
                    }
                }
            });
        }

        /// <summary>
        /// Builds the offline download set for the current mode, and always includes the drawing.
        /// Control plan modes split their registrations into tasks, checklists and control plan
        /// items. Other modes get the drawing alone.
        /// </summary>
        public DrawingOfflineDownloadViewModel GetOfflineViewModel()
        {
            switch (RegistrationMode)
            {
                case RegistrationMode.Form:
                    var checklists = RegistrationManager.Checklists?
                        .Select(x => new ChecklistOfflineItem(x))?.ToList();
                    return new DrawingOfflineDownloadViewModel {Checklists = checklists, Drawing = Selection.BimDrawing};
                case RegistrationMode.Task:
                    var tasks = RegistrationManager.Tasks?
                        .Select(x => new TaskOfflineItem(x))?.ToList();
                    return new DrawingOfflineDownloadViewModel(){Tasks = tasks, Drafts = RegistrationManager.Drafts, Drawing = Selection.BimDrawing};
                case RegistrationMode.InspectionPlan:
                case RegistrationMode.TestPlan:
                    var (taskItems, checklistItems, controlPlanChecklistItems) = 
                        RegistrationUtilities.GetOfflineItemsFromControlPlanRegistrations(RegistrationManager.ControlPlanRegistrations);
                    return new DrawingOfflineDownloadViewModel {Tasks = taskItems, Checklists = checklistItems, ControlPlanRegistrations = controlPlanChecklistItems, Drawing = Selection.BimDrawing};
                default:
                    return new DrawingOfflineDownloadViewModel {Drawing = Selection.BimDrawing};
            }
        }

        /// <summary>
        /// Returns while a permission check is already running. A disabled location service or
        /// refused permission shows the denied alert. A drawing with no stored zoom level uses 0.
        /// </summary>
        async void LocationHandler()
        {
            if (LocationHelper.IsCheckingPermission)
            {
                return;
            }

            var permissionGranted = await PermissionUtil.CheckPermission(Permission.Location);
            if (!IsLocationEnabled || !permissionGranted)
            {
                PermissionUtil.ShowPermissionDeniedAlert(Permission.Location);
                return;
            }

            if (!LocationHelper.IsListening)
            {
                SetLocationMonitoring(true);
            }

            double zoom = ShowingMap
                ? DrawingUtilities.DefaultMapZoomLevel
                : Selection.ZoomLevel.GetValueOrDefault();

            // Double2.Zero is treated as "no location", matching what
            // Location_PermissionStatusUpdated sets when permission is lost.
            if (UserLocation.HasValue && UserLocation != Double2.Zero)
            {
                LocationClicked?.Invoke(this, new MapPosition(UserLocation.Value, zoom));
            }
        }

        /// <summary>
        /// Does nothing without a selected drawing. Start subscribes and begins monitoring only if
        /// not already listening and the location has GPS. Stop also runs when GPS is no longer
        /// available for the current selection. IsListening is static, so it reflects every page
        /// sharing LocationHelper.
        /// </summary>
        public void SetLocationMonitoring(bool start)
        {
            if (!DrawingSelected)
                return;

            if (!LocationHelper.IsListening && DrawingHasGPS && start)
            {
                LocationHelper.IsCheckingPermission = true;
                // Subscribe to location events so we catch the first one to update the location symbol.
                LocationHelper.Instance.PermissionStatusUpdated += Location_PermissionStatusUpdated;
                LocationHelper.Instance.MinorPositionChange += Location_PositionChange;
                LocationHelper.Instance.MajorPositionChange += Location_PositionChange;
                LocationHelper.Instance.StartMonitoring();
                HasRequestedPermission = true;
            }
            else if (LocationHelper.IsListening && (!start || !DrawingHasGPS))
            {
                LocationHelper.Instance.PermissionStatusUpdated -= Location_PermissionStatusUpdated;
                LocationHelper.Instance.MinorPositionChange -= Location_PositionChange;
                LocationHelper.Instance.MajorPositionChange -= Location_PositionChange;
                LocationHelper.Instance.StopMonitoring();
            }
        }

        async void Location_PermissionStatusUpdated(object sender, EventArgs e)
        {
            // Losing permission or the location service clears the shown location and stops
            // monitoring. HasRequestedPermission is set in either case, so SetTileIsReady will not
            // start monitoring again.
            var permissionGranted = await PermissionUtil.CheckPermission(Permission.Location);
            // Deselect location when the user removes permission:
            if (!permissionGranted || !LocationHelper.Instance.LocationEnabled)
            {
                UpdateLocation(Double2.Zero);
                SetLocationMonitoring(false);
            }

            HasRequestedPermission = true;
            UpdateVisibility();
        }

        void Location_PositionChange(object sender, GeoPosition pos)
        {
            // Latitude goes into X and longitude into Y, the layout UpdateLocation expects.
            UpdateLocation(new Double2(pos.Latitude, pos.Longitude));
        }

        /// <summary>
        /// When position is null, the saved location will be used.
        /// </summary>
        /// <param name="position">The latitude/longitude position</param>
        void UpdateLocation(Double2? position = null)
        {
            // In map view the raw latitude/longitude is used. On a drawing with GPS, mapping and
            // GIS transform, it is converted to world and then to 2D drawing coordinates. With GPS
            // but no mapping or transform, the raw pair is used. A drawing without GPS returns
            // without raising LocationChanged.
            if (Selection == null)
                return;

            double latitude = position?.X ?? LocationHelper.SavedPosition.Latitude;
            double longitude = position?.Y ?? LocationHelper.SavedPosition.Longitude;

            if (Selection.LocationType == LocationType.MapView)
            {
                UserLocation = new Double2(latitude, longitude);
            }
            else if (!DrawingHasGPS)
            {
                return;
            }
            else if (Selection.Mapping != null && Selection.GisTransform != null)
            {
                var pos = Selection.GisTransform.LatLongToWorld(latitude, longitude);
                var pos2D = Selection.Mapping.To2D(pos);
                UserLocation = pos2D;
            }
            else
            {
                UserLocation = new Double2(latitude, longitude);
            }

            LocationChanged?.Invoke(this, UserLocation.Value);
        }

        /// <summary>
        /// The handler is removed from the old cache before the new one is fetched, so an old cache
        /// cannot keep raising markup notifications for this page.
        /// </summary>
        void SetupDrawingMarkupsCache()
        {
            if (drawingMarkupsCache != null)
            {
                drawingMarkupsCache.CacheChanged -= DrawingMarkupsCache_CacheChanged;
            }
            drawingMarkupsCache = ProjectCache.Instance.GetDrawingMarkupCache(ProjectID, Selection);
            drawingMarkupsCache.CacheChanged += DrawingMarkupsCache_CacheChanged;
            // The three flags are passed unnamed; the links cache call below names them as
            // loadFromCache, remote and overrideCooldown.
            drawingMarkupsCache.Update(true, true, true);
        }

        void DrawingMarkupsCache_CacheChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(DrawingMarkups));
        }

        /// <summary>
        /// Tries the BIM cache first and the server second; a server error is logged and leaves the
        /// drawing null, which shows the "drawing is empty" error. The new selection is pushed, so
        /// back navigation returns to the drawing that held the link.
        /// </summary>
        public async Task PushDrawingLinkSelection(APP_DrawingLink drawingLink)
        {
            if (!ProjectCache.Instance.Bim.TryGetDrawingFromCache(drawingLink.DrawingID, out var drawing))
            {
                try
                {
                    IsBusy = true;
                    drawing = await ProjectCache.Instance.Bim.LoadDrawingFromRemote(drawingLink.DrawingID);
                }
                catch (Exception ex)
                {
                    CrashReporting.ReportError(ex, nameof(PushDrawingLinkSelection), $" DrawingLink drawingId - {drawingLink.DrawingID}");
                }
            }

            if (drawing == null)
            {
                SetDrawingError(L.T("The drawing is empty"));
                return;
            }
            var selection = BimSelection.From(drawing);
            selection.Update(drawingLink);
            PushSelection(selection);
        }

        void SetupDrawingLinksCache()
        {
            if (drawingLinksCache != null)
            {
                drawingLinksCache.CacheChanged -= DrawingLinksCache_CacheChanged;
            }
            drawingLinksCache = ProjectCache.Instance.GetDrawingLinksCache(ProjectID, Selection);
            drawingLinksCache.CacheChanged += DrawingLinksCache_CacheChanged;
            drawingLinksCache.Update(loadFromCache: true, remote: true, overrideCooldown: true);
        }

        void DrawingLinksCache_CacheChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(DrawingLinks));
            OnPropertyChanged(nameof(ViewportMin));
            OnPropertyChanged(nameof(ViewportMax));
        }

        /// <summary>
        /// Example for type Drawing: with no previous drawing and a new drawing selection, the new
        /// one is returned. Otherwise the current selection is returned if it is a drawing, else
        /// the earlier previous value.
        /// </summary>
        BimSelection GetUpdatedPreviousSelection(BimSelection newSelection, BimSelection previousSelection, LocationType type)
        {
            if (previousSelection == null && newSelection != null && newSelection.LocationType == type)
                return newSelection;
            if (_Selection?.LocationType == type)
                return _Selection;
            else
                return previousSelection;
        }

        /// <summary>
        /// In map view the tap is stored as latitude/longitude and MapPosition is cleared. On a
        /// drawing, a world position is computed only for placed levels. A missing height map turns
        /// tiles off, shows the drawing error and returns false. With GPS, the world position is
        /// converted to latitude/longitude.
        /// </summary>
        public bool TrySetMapPosition(Double2? mapPosition)
        {
            Selection.MapPosition = ShowingMap ? (Double2?)null : mapPosition;
            Selection.LatitudeLongitude = null;
            Selection.WorldPosition = null;
            if (ShowingMap)
            {
                Selection.LatitudeLongitude = mapPosition;
            }
            else if (Selection.MapPosition != null)
            {
                if (Selection.Level?.IsPlaced() == true)
                {
                    try
                    {
                        Selection.WorldPosition = Get3DPosition(Selection.MapPosition.Value);
                    }
                    catch (InfrastructureHeightMap.HeightMapNullException e)
                    {
                        Selection.WorldPosition = null;
                        CrashReporting.ReportError(e);
                        TileIsReady = false;
                        UpdateVisibility();
                        SetDrawingError();
                        return false;
                    }
                }
            }

            if (DrawingHasGPS)
            {
                if (Selection.WorldPosition != null && Selection.GisTransform != null)
                {
                    Selection.LatitudeLongitude = Selection.GisTransform.WorldToLatLong(Selection.WorldPosition.Value);
                }
            }

            return true;
        }

        /// <summary>
        /// From the map it returns the previous drawing, or one rebuilt from saved settings. From a
        /// drawing it returns the previous map and refreshes the map cache in the background,
        /// discarding the task. The first switch waits for the map cache and creates a map from the
        /// saved map type.
        /// </summary>
        public async Task<BimSelection> GetBimSelectionDrawingTypeSwitched()
        {
            BimSelection newSelection;

            if (ShowingMap)
            {
                newSelection = PreviousDrawingSelection ?? BimSelection.FromDrawingSettings(ProjectCache.Instance.Settings);
            }
            else if (PreviousMapSelection != null)
            {
                newSelection = PreviousMapSelection;
                _ = MapCache.Update(loadFromCache: false, remote: true, overrideCooldown: true);
            }
            else
            {
                IsBusy = true;
                await MapCache.IsCacheDataReady();

                IsBusy = false;
                newSelection = BimSelection.CreateMap(ProjectCache.Instance.Settings.MapTypeMatchName);
            }
            return newSelection;
        }

        /// <summary>
        /// Latitude/longitude is set only when the location has GPS and a GIS transform; otherwise
        /// it is null.
        /// </summary>
        public void SetTargetPosition(Double3 clickPosition)
        {
            Selection.TargetPosition = clickPosition;
            Selection.LatitudeLongitude = !DrawingHasGPS ? (Double2?)null : Selection.GisTransform?.WorldToLatLong(clickPosition);
        }

        public async Task<(ViewDrawing, LatestViewDrawingStatus)> CheckForLatestViewDrawing(
            bool checkTimeSinceLastAttempt = false)
        {
            // The stack trace is captured before Task.Run so the error report shows the caller
            // rather than the thread-pool frame.
            var stackTrace = new StackTrace();
            return await Task.Run(async () =>
            {
                // Example with the throttle on: a last attempt at 10:00 UTC makes a call at 10:10
                // return Undefined without contacting the server. Offline or with no selection the
                // result is also Undefined.
                var sincePreviousAttempt = checkTimeSinceLastAttempt &&
                                           ViewDrawingLastUpdateAttempt.AddMinutes(15) > DateTime.UtcNow;

                if (!DependencyServiceFactory.AppUtils.IsInternetAvailable() || Selection == null || sincePreviousAttempt)
                {
                    return (null, LatestViewDrawingStatus.Undefined);
                }
                ViewDrawingLastUpdateAttempt = DateTime.UtcNow;
                try
                {
                    // Attempt to update the latest version of the selected drawing
                    if (Selection.FileStoreFile == null)
                    {
                        // We need to query DrawingGetFromExternalIDs here, because drawingIDs may have changed:
                        var drawing = Selection.Drawing;
                        var areaID = UserCache.Instance.ProjectItemCache.CurrentProject.BimDrawingAreaID;
                        var drawings =
                            await Services.WS.Bim.DrawingGetFromExternalIDsAsync(areaID, new[] { drawing.ExternalID });
                        var freshDrawing = drawings.SingleOrDefault();
                        if (freshDrawing == null)
                        {
                            // The drawing has been deleted.
                            ProjectCache.Instance.Bim.RemoveDrawing(drawing);
                            ProjectCache.Instance.Bim.Update(false, true);
                            return (null, LatestViewDrawingStatus.DrawingDeleted);
                        }

                        ProjectCache.Instance.Bim.AddDrawing(freshDrawing);

                        var (versionHasChanged, hasNewFormat) = DrawingUtilities.HasDrawingChanged(drawing, freshDrawing);
                        if ( versionHasChanged) // If the versions are the same, then there's no point in doing file store stuff.
                        {
                            //We need to check if the drawing can now be a filestore drawing:
                            var cache = ProjectCache.Instance.GetFileStoreFileCache(ProjectID);
                            var latestFile = cache.Get(drawing);
                            if (latestFile != null)
                            {
                                //Invalidate the cache, so it has to redownload, since there's now a filestore file.
                                await cache.GetRemote(latestFile.AreaFileID, latestFile.FolderType, latestFile.ListID);
                            }
                            // The status tells the caller whether the newer drawing should be
                            // opened as a file-store drawing or as a BIM drawing.
                            var status = hasNewFormat
                                ? LatestViewDrawingStatus.NewFileStoreDrawing
                                : LatestViewDrawingStatus.NewBimDrawing;
                            return (freshDrawing, status);
                        }
                    }
                    else
                    {
                        // For file-store drawings, the newest file replaces the selection's file,
                        // and a differing drawing ID means a newer drawing to fetch and return.
                        var latestFile = await ProjectCache.Instance.GetFileStoreFileCache(ProjectID).GetNewestFile(Selection.FileStoreFile);
                        if (latestFile != null)
                        {
                            Selection.FileStoreFile = latestFile;
                        }

                        if (Selection.FileStoreFile?.DrawingID != Selection.Drawing.ID)
                        {
                            var drawing = await Services.WS.Bim.DrawingGetAsync(Selection.FileStoreFile?.DrawingID ?? 0);
                            ProjectCache.Instance.Bim.AddDrawing(drawing);
                            return (drawing, LatestViewDrawingStatus.NewFileStoreDrawing);
                        }
                    }

                    return (null, LatestViewDrawingStatus.Undefined);
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e,
                        $"Selection.Drawing is initialized: {Selection?.Drawing != null}. UserCache.Instance.ProjectItemCache.CurrentProject is initialized: {UserCache.Instance?.ProjectItemCache?.CurrentProject != null}.{Environment.NewLine} Stacktrace: {stackTrace}");
                }

                return (null, LatestViewDrawingStatus.Undefined);
            });
        }

        //Checks if the building has rooms more recent than the cached ones
        public async Task<bool> CheckForLatestRooms(bool checkTimeSinceLastAttempt = false)
        {
            // Returns false offline, without a level, in map view, while a room update is pending,
            // before the first room load has finished, or when the cache reports no rooms for the
            // building.
            if (Selection == null || !DependencyServiceFactory.AppUtils.IsInternetAvailable())
                return false;

            if (Selection.Level == null || (Selection.LocationType == LocationType.MapView) || UpdateRooms || !IsFinishedDownloadingRooms ||
                Selection.BuildingData.Rooms?.Any(x => x.HasRooms) != true)
            {
                return false;
            }

            if (checkTimeSinceLastAttempt && RoomsLastUpdateAttempt.AddMinutes(15) > DateTime.UtcNow)
            {
                return false;
            }

            // The attempt time is recorded before the server call, so a failing call still counts
            // toward the 15-minute throttle. The result is true when the server has rooms newer
            // than the cached ones.
            SetRoomsLastUpdateAttempt();
            var latestRooms = await Loader.HasLatestRooms(Services.WS.Bim, Selection.BuildingBaseID);
            return !latestRooms;
        }

        /// <summary>
        /// The file type comes from the file-store filename, or else from the building model,
        /// fetched from the server if not cached. Fetch errors are ignored and leave the default
        /// type, which skips the correction.
        /// </summary>
        public async Task UpdateDrawingScaleForOldPDFs()
        {
            if (provider == null || Selection?.BimDrawing == null || Selection?.Drawing == null)
                return;
            FileType fileType = default;
            if (Selection.FileStoreFile != null)
            {
                fileType = FileUtilities.GetFileType(Selection.FileStoreFile.Filename); 
            }
            else if (Selection.BuildingData != null)
            {
                var buildingModel = Selection.BuildingData.GetBuildingModel(Selection.Drawing);
                if (buildingModel == null && DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    try
                    {
                        buildingModel = await Services.WS.Bim.BuildingModelGetFromDrawingAsync(Selection.Drawing.ID);
                    }
                    catch (Exception) { }
                }

                if (buildingModel != null)
                    fileType = FileUtilities.GetFileType(buildingModel.FileName);
            }

            // 0.0254 is the number of metres in an inch. Example: a stored scale of 100 becomes
            // 2.54. TryAdd returns false for a drawing object already in the table, so a second
            // call leaves the scale as it is.
            if (fileType == FileType.PDF && provider.Max.Y > 5.8)
            {
                // Earlier, we made a mistake, and saved inch scales for PDFs. We must fix that now:
                var bimDrawing = Selection.BimDrawing;
                if (bimDrawing.Scale != null && scaleCorrectedDrawings.TryAdd(bimDrawing, null))
                {
                    // The scale is multiplied in place on the shared BimDrawing, so each drawing
                    // object is corrected only once.
                    bimDrawing.Scale *= 0.0254;
                    OnPropertyChanged(nameof(DrawingMarkups));
                }
            }
        }

        /// <summary>
        /// Shared throttle timestamp for GetRoomsAsync retries and CheckForLatestRooms.
        /// </summary>
        public void SetRoomsLastUpdateAttempt()
        {
            RoomsLastUpdateAttempt = DateTime.UtcNow;
        }
    }
}
