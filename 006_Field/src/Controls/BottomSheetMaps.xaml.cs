/*
 * A bottom sheet for choosing a base map type or switching GIS overlay layers on and off, with
 * category buttons that swap between the two panels. On appearing, it builds a grid of map-type
 * tiles from the standard, satellite and cached custom types, then a folder tree of GIS layers
 * grouped by group name, then shows the category the caller passed in. Tapping a GIS leaf puts its
 * ID in _loadingGisLayers and shows a spinner while a zipped XML layer is fetched and parsed in
 * the background. On success the layer moves into _gisLayerSelection on the main thread. The owner
 * hears about every change through the three public Action fields, and selection changes pass a
 * copy of the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Common.Caching;
using Common.Controls;
using Common.Controls.Cells;
using Common.Controls.Tree;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Calbedex.GIS.Models;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = MR.Gestures.Grid;
using ScrolledEventArgs = Xamarin.Forms.ScrolledEventArgs;
using StackOrientation = Xamarin.Forms.StackOrientation;

namespace Field.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetMaps : BottomSheet {
        /// <summary>
        /// Only MapTypes and GIS get panels in _selectableMapLayerViews; ClearValues marks the
        /// clear button and never becomes a visible panel.
        /// </summary>
        public enum MapLayerTypeCategoryButtonType {
            MapTypes,
            GIS,
            ClearValues
        }

        public const double Thumbnail_Ratio = 0.625;
        public const int Label_Height = 25;
        /// <summary>
        /// TryLoadGisLayerData rejects any layer whose XML reports a higher version, so a version 2
        /// file returns null and the load counts as failed.
        /// </summary>
        public const int Max_Gis_Data_Version = 1;

        /// <summary>
        /// All three callbacks are invoked with ?.Invoke, so the owner may leave any of them unset.
        /// </summary>
        public Action<MapTypeItem> OnMapTypeItemTapped;
        public Action<List<GisLayerData>> OnGisLayerSelectionChanged;
        /// <summary>
        /// Fires on every ShowMapLayerCategory call, including the first one made in OnAppeared.
        /// </summary>
        public Action<MapLayerTypeCategoryButtonType> OnMapLayerCategoryChanged;

        /**
         * MAP TYPE SELECTION
         */
        private readonly string DisposeTag = "CustomMapTypeViewDisposeTag" + Guid.NewGuid();

        /// <summary>
        /// Holds the same views as MainFlexLayout.Children, in the same order; SetupMapTypeChildren
        /// clears and refills both together.
        /// </summary>
        private readonly List<MapTypeViewItem> MapTypeViewItems = new List<MapTypeViewItem>();

        private List<MapTypeItem> MapTypeItems = new List<MapTypeItem>();
        /// <summary>
        /// Matched against tiles with Equals; set to null when no tile matches it.
        /// </summary>
        private MapTypeItem SelectedMapTypeItem;
        /// <summary>
        /// Columns and BottomSheetWidth are set in SetupMapTypesBottomSheet and must be assigned
        /// before SetupMapTypeChildren divides one by the other.
        /// </summary>
        private int Columns;
        private double BottomSheetWidth;

        private List<APP_CustomMapType> _customMapTypes;
        private MapCache _mapCache;

        public BottomSheetMaps(
            BottomSheetConfiguration configuration,
            MapTypeItem selectedMapTypeItem,

            MapLayerTypeCategoryButtonType previousMapLayerTypeCategory,
            List<GisLayerData> gisLayerSelection,
            MapCache mapCache
        ) : base(configuration) {
            // The list is created by a field initializer, so it exists before this body runs.
            // Copying the entries means later Add and RemoveAll calls here leave the caller's list
            // unchanged.
            _gisLayerSelection.AddRange(gisLayerSelection);

            SelectedMapTypeItem = selectedMapTypeItem;
            _previousMapLayerTypeCategory = previousMapLayerTypeCategory;
            AllowFullscreen = true;

            _mapCache = mapCache;

            // FolderTreeView is created by InitializeComponent, so the Scrolled subscription below
            // has to come after it.
            InitializeComponent();

            Disappearing += OnDisappearing;
            Appeared += OnAppeared;

            FolderTreeView.Scrolled += FolderTreeViewOnScrolled;
        }

        /// <summary>
        /// The tree's offset is cached here because InnerScrollViewScrollY reports this field for
        /// the GIS panel.
        /// </summary>
        private void FolderTreeViewOnScrolled(object sender, ScrolledEventArgs e) {
            _gisLayerScrollY = e.ScrollY;
        }

        /// <summary>
        /// Order matters. SetupGisLayersBottomSheet fills _gisItemsFlattened, which
        /// SetupMapLayerCategoryButtons reads. The dictionary must hold both panels before
        /// ShowMapLayerCategory indexes it.
        /// </summary>
        private async void OnAppeared(object sender, EventArgs e) {
            SetupMapTypesBottomSheet();
            await SetupGisLayersBottomSheet();

            _selectableMapLayerViews[MapLayerTypeCategoryButtonType.GIS] = FolderTreeView;
            _selectableMapLayerViews[MapLayerTypeCategoryButtonType.MapTypes] = MapTypesRootView;

            SetupMapLayerCategoryButtons(_previousMapLayerTypeCategory);
            ShowMapLayerCategory(_previousMapLayerTypeCategory);

            _mapCache.Poke(true, true);
            await Task.Delay(50);
            await MainMapLayersGrid.FadeToVisible(true);
        }

        /// <summary>
        /// Setting _bottomSheetClosed makes background loads that finish later drop their result.
        /// Removing the handlers stops a later Appeared from building everything again.
        /// </summary>
        private void OnDisappearing(object sender, EventArgs e) {
            _bottomSheetClosed = true;

            Disappearing -= OnDisappearing;
            Appeared -= OnAppeared;

            FolderTreeView.Scrolled -= FolderTreeViewOnScrolled;
        }

        /// <summary>
        /// Standard and satellite always come first, then custom types with default maps first and
        /// each group sorted by name. For example, custom "B" (default), "C" and "A" give Standard,
        /// Satellite, B, A, C.
        /// </summary>
        public void SetupMapTypeItems() {
            MapTypeItems = new List<MapTypeItem> { MapTypeItem.StandardMap, MapTypeItem.SatelliteMap };
            var customMapTypes = _mapCache.GetCustomMapTypes().ToList();

            if (customMapTypes != null && customMapTypes.Any()) {
                var items = customMapTypes
                    .OrderByDescending(x => x.IsDefaultMap)
                    .ThenBy(x => x.Name)
                    .Select(customMapType => new MapTypeItem(customMapType));

                MapTypeItems.AddRange(items);
            }
        }

        /// <summary>
        /// Clears SelectedMapTypeItem when no tile matches it, such as a custom type that is no
        /// longer returned by the cache.
        /// </summary>
        public void SetSelectedMapTypeItemColor() {
            if (SelectedMapTypeItem == null) return;
            var mapTypeViewItem =
                MapTypeViewItems.FirstOrDefault(x => Equals(x.Item, SelectedMapTypeItem));
            if (mapTypeViewItem == null) {
                SelectedMapTypeItem = null;
                return;
            }

            mapTypeViewItem.SetSelected(true);
        }

        /// <summary>
        /// Images tagged with this sheet's DisposeTag are released before the tiles are rebuilt.
        /// Each tile is square with side floor(width / columns), so a 390-wide phone in portrait
        /// with 2 columns gets 195.
        /// </summary>
        private void SetupMapTypeChildren() {
            MainFlexLayout.Children.Clear();
            MapTypeViewItems.Clear();
            DisposeCachedMapTypeImages();

            if (MapTypeItems == null || !MapTypeItems.Any()) return;
            var sideLength = Math.Floor(BottomSheetWidth / Columns);

            foreach (var mapTypeItem in MapTypeItems) {
                var mapTypeView = GetMapTypeChildView(mapTypeItem, sideLength);
                MainFlexLayout.Children.Add(mapTypeView);
                MapTypeViewItems.Add(mapTypeView);
            }

            SetSelectedMapTypeItemColor();
        }

        private MapTypeViewItem GetMapTypeChildView(
            MapTypeItem item,
            double sideLength
        ) {
            return new MapTypeViewItem(item, sideLength, DisposeTag) {
                ItemTappedCommand = new ClickCommand(OnMapTypeItemSelected)
            };
        }

        /// <summary>
        /// Taps are gated by ClickManager.CanClick, and tapping the item that is already selected
        /// does nothing. Otherwise the old tile is unhighlighted, the new one highlighted, and the
        /// owner notified.
        /// </summary>
        private void OnMapTypeItemSelected(object o) {
            var item = (MapTypeItem) o;

            if (!ClickManager.CanClick()) return;
            if (Equals(SelectedMapTypeItem, item)) return;

            if (SelectedMapTypeItem != null) {
                MapTypeViewItems
                    .FirstOrDefault(x => Equals(x.Item, SelectedMapTypeItem))
                    ?.SetSelected(false);
            }

            MapTypeViewItems
                .FirstOrDefault(x => Equals(x.Item, item))
                ?.SetSelected(true);

            SelectedMapTypeItem = item;
            OnMapTypeItemTapped?.Invoke(item);
        }
        
        public void DisposeCachedMapTypeImages() {
            CachedImage.DisposeImagesWithTag(DisposeTag);
        }

        /// <summary>
        /// Every map-type tap passes through CanClick on this manager, which is built with the
        /// value 1000.
        /// </summary>
        private readonly ItemClickManager ClickManager = new ItemClickManager(1000);
        private bool _bottomSheetClosed;
        /// <summary>
        /// The minimum, medium and opening heights all resolve to StandardHeight, so the sheet has
        /// one resting height.
        /// </summary>
        public override double MinHeight => StandardHeight;
        public override double MedHeight => MinHeight;
        public override double OpeningHeight => MinHeight;
        private double _gisLayerScrollY;

        /// <summary>
        /// Computed once per instance, as half the device height at the time the sheet is
        /// constructed.
        /// </summary>
        private double StandardHeight { get; set; } = DependencyServiceFactory.AppUtils.GetDeviceDimensions().Height / 2;

        /// <summary>
        /// Reports the scroll offset of the panel that is showing. Any other category returns 0.
        /// </summary>
        public override double InnerScrollViewScrollY() {
            switch (_selectedCategory) {
                case MapLayerTypeCategoryButtonType.MapTypes:
                    return MapTypesRootView.ScrollY;
                case MapLayerTypeCategoryButtonType.GIS:
                    return _gisLayerScrollY;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Both panels are changed together, whichever one is visible.
        /// </summary>
        public override void SetInnerScrollViewScrollDisable(bool disable) {
            FolderTreeView.ScrollDisabled = disable;
            MapTypesRootView.ScrollingEnabled = !disable;
        }

        /// <summary>
        /// Cached tile images are released only after the base close has finished.
        /// </summary>
        public override async Task Close() {
            await base.Close();
            DisposeCachedMapTypeImages();
        }

        /// <summary>
        /// Tablets use a fixed width of 400 and 2 columns (tiles of 200). Phones use the screen
        /// width with 2 columns in portrait or 4 in landscape, so 844 wide in landscape gives tiles
        /// of 211.
        /// </summary>
        private void SetupMapTypesBottomSheet() {
            var screenSize = DependencyServiceFactory.AppUtils.GetDeviceDimensions();
            var orientation = CalbedexUtil.GetScreenOrientation(screenSize.Width, screenSize.Height);

            if (Device.Idiom == TargetIdiom.Tablet) {
                BottomSheetWidth = 400;
                Columns = 2;
            }
            else {
                BottomSheetWidth = screenSize.Width;
                Columns = orientation == ScreenOrientation.Portrait ? 2 : 4;
            }

            SetupMapTypeItems();
            SetupMapTypeChildren();
        }

        /**
         *
         *
         * GIS LAYERS
         *
         *
         */
        private readonly List<GisLayerData> _gisLayerSelection = new List<GisLayerData>();
        /// <summary>
        /// IDs whose layer is being fetched. IsGisLayerSelected treats them as selected, and
        /// UpdateGisLayerSelections disables their nodes and shows a spinner.
        /// </summary>
        private readonly List<int> _loadingGisLayers = new List<int>();
        /// <summary>
        /// Leaf nodes of the GIS tree, excluding the root. This stays null until
        /// SetupGisLayersBottomSheet has run.
        /// </summary>
        private List<ExtendedTreeNode> _gisItemsFlattened;

        /// <summary>
        /// Filled in OnAppeared with the MapTypes and GIS panels only.
        /// </summary>
        private readonly Dictionary<MapLayerTypeCategoryButtonType, View> _selectableMapLayerViews =
            new Dictionary<MapLayerTypeCategoryButtonType, View>();

        private readonly MapLayerTypeCategoryButtonType _previousMapLayerTypeCategory;
        private MapLayerTypeCategoryButtonType _selectedCategory;

        /// <summary>
        /// The category must be a key in _selectableMapLayerViews (MapTypes or GIS); any other
        /// value makes the indexer throw.
        /// </summary>
        private void ShowMapLayerCategory(MapLayerTypeCategoryButtonType category) {
            foreach (var view in _selectableMapLayerViews.Where(x => x.Key != category))
                view.Value.IsVisible = false;

            _selectableMapLayerViews[category].IsVisible = true;
            OnMapLayerCategoryChanged?.Invoke(category);
            _selectedCategory = category;
        }

        /// <summary>
        /// The clear button empties the GIS selection but keeps the current panel.
        /// </summary>
        private void ScrollableLayerSelectionButtons_OnButtonClicked(object sender, GroupButtonItem buttonItem) {
            if ((MapLayerTypeCategoryButtonType) buttonItem.DataObject == MapLayerTypeCategoryButtonType.ClearValues) {
                ClearLayerSelection();
                return;
            }

            ShowMapLayerCategory((MapLayerTypeCategoryButtonType) buttonItem.DataObject);
        }

        /// <summary>
        /// With no GIS leaves, the button row is collapsed to zero height, hidden, and no buttons
        /// are assigned.
        /// </summary>
        private void SetupMapLayerCategoryButtons(MapLayerTypeCategoryButtonType selectedCategory) {
            if (!_gisItemsFlattened.Any()) {
                ScrollableLayerSelectionButtons.HeightRequest = 0;
                ScrollableLayerSelectionButtons.IsVisible = false;
                return;
            }

            var buttons = new List<GroupButtonItem> {
                new GroupButtonItem {
                    Text = "Map types",
                    DataObject = MapLayerTypeCategoryButtonType.MapTypes,
                    ID = MapLayerTypeCategoryToGroupButtonID(MapLayerTypeCategoryButtonType.MapTypes)
                }
            };

            if (_gisItemsFlattened.Any() || selectedCategory == MapLayerTypeCategoryButtonType.GIS) {
                buttons.Add(new GroupButtonItem {
                    Text = "GIS",
                    DataObject = MapLayerTypeCategoryButtonType.GIS,
                    ID = MapLayerTypeCategoryToGroupButtonID(MapLayerTypeCategoryButtonType.GIS)
                });
            }

            // The clear button has only an image and no ID, so SelectedButtonID never points at
            // it.
            var clearButton = new GroupButtonItem {
                Image = "Close.png",
                DataObject = MapLayerTypeCategoryButtonType.ClearValues
            };
            buttons.Add(clearButton);
            ScrollableLayerSelectionButtons.Buttons = buttons;

            ScrollableLayerSelectionButtons.SelectedButtonID = MapLayerTypeCategoryToGroupButtonID(selectedCategory);
            ScrollableLayerSelectionButtons.GetViewButtonFromItem(clearButton).InnerPadding = 10;

            // Sets the clear button's visibility and the GIS badge from the selection the sheet
            // was opened with.
            UpdateScrollableGisButtons();
        }

        /// <summary>
        /// Any value without its own ID, such as ClearValues, falls back to the map-types ID.
        /// </summary>
        private string MapLayerTypeCategoryToGroupButtonID(MapLayerTypeCategoryButtonType typeCategory) {
            switch (typeCategory) {
                case MapLayerTypeCategoryButtonType.MapTypes:
                    return "id_mapTypes";
                case MapLayerTypeCategoryButtonType.GIS:
                    return "id_gis";
            }

            return "id_mapTypes";
        }

        /// <summary>
        /// Layers come from the project's map cache for UserData.ProjectID and are grouped by
        /// GroupName. Named groups become folders, and a folder starts expanded when it holds an
        /// already selected layer. Layers with no group name are added straight under the root,
        /// after the folders.
        /// </summary>
        private async Task SetupGisLayersBottomSheet() {
            var mapItems = (await ProjectCache.Instance.GetMapCache(UserData.ProjectID).GetGisLayers())
                .GroupBy(x => x.GroupName).ToList();

            var uncategorized = mapItems.SingleOrDefault(group => string.IsNullOrEmpty(group.Key));

            var categories = new List<ExtendedTreeNode>();

            foreach (var categoryFolder in mapItems.Where(group => !string.IsNullOrEmpty(group.Key))) {
                var folderNode = new ExtendedTreeNode {
                    Title = categoryFolder.Key,
                    IconFileName = "FolderSelected.png",
                    IsSelectable = false,
                    TintColor = CalbedexColors.GrayLight,
                    IsExpanded = categoryFolder.Any(appGisCompactItem =>
                        _gisLayerSelection.Any(x => x.ID == appGisCompactItem.ID))
                };

                var gisLayerNodes = categoryFolder.Select(appGisCompactItem => new ExtendedTreeNode {
                        Title = appGisCompactItem.Title,
                        TintColor = CalbedexColors.GrayLighter,
                        IconFileName = "Layers.png",
                        DataObject = appGisCompactItem,
                        IsSelected = _gisLayerSelection.Any(x => x.ID == appGisCompactItem.ID)
                    })
                    .ToList();

                foreach (var gisLayerNode in gisLayerNodes) {
                    folderNode.AddChild(gisLayerNode);
                }

                categories.Add(folderNode);
            }


            if (uncategorized != null) {
                var nodes = uncategorized
                    .Select(appGisCompactItem => new ExtendedTreeNode {
                        Title = appGisCompactItem.Title,
                        TintColor = CalbedexColors.GrayLighter,
                        IconFileName = "Layers.png",
                        DataObject = appGisCompactItem,
                        IsSelected = _gisLayerSelection.Any(x => x.ID == appGisCompactItem.ID)
                    });

                categories.AddRange(nodes);
            }

            var root = new ExtendedTreeNode {IsExpanded = true};
            categories.ForEach(x => root.AddChild(x));
            FolderTreeView.Root = root;
            // Only non-root leaves are collected, so folder nodes never appear in
            // _gisItemsFlattened.
            _gisItemsFlattened =
                TreeUtilities.GetItemsRecursively(((ExtendedTreeNode) FolderTreeView.Root).Yield().ToList(),
                    node => node.IsLeaf && !node.IsTreeRoot);
        }

        /// <summary>
        /// Disabled nodes are ignored, which covers layers that are still loading. Expandable nodes
        /// toggle open, and leaves toggle their layer's selection.
        /// </summary>
        private void FolderTreeView_OnItemTapped(object sender, ItemTappedEventArgs e) {
            var newSelection = e.Item as ExtendedTreeNode;

            if (newSelection == null) return;
            if (!newSelection.IsEnabled) return;

            if (newSelection.IsExpandable) {
                newSelection.OnExpand();
            }

            if (newSelection.IsLeaf) {
                LayerSelected(newSelection);
            }
        }

        /// <summary>
        /// A layer counts as selected when it is loaded and selected, or while it is still loading.
        /// </summary>
        private bool IsGisLayerSelected(APP_GisCompactItem item) {
            return _gisLayerSelection.Any(x => x.ID == item.ID) || 
            _loadingGisLayers.Any(x => x == item.ID);
        }

        /// <summary>
        /// Toggles the layer: an unselected one starts loading, and a selected or loading one is
        /// removed.
        /// </summary>
        private void LayerSelected(ExtendedTreeNode newSelection) {
            var item = (APP_GisCompactItem) newSelection.DataObject;

            if (!IsGisLayerSelected(item)) {
                LoadGisLayer(item);
            }
            else {
                LayerDeselected(item.ID);
            }
        }

        /// <summary>
        /// Runs on the tapping thread before the background task starts, so the spinner shows
        /// immediately.
        /// </summary>
        private void HasStartedLoadingGisLayer(int layerId) {
            _loadingGisLayers.Add(layerId);
            UpdateGisLayerSelections();
        }

        /// <summary>
        /// Called from the background task, so the list change and the UI update are posted to the
        /// main thread.
        /// </summary>
        private void LoadingGisLayerFailed(int layerId) {
            MainThread.BeginInvokeOnMainThread(() => {
                _loadingGisLayers.Remove(layerId);
                UpdateGisLayerSelections();
            });
        }

        /// <summary>
        /// The layer joins the selection and leaves the loading list in the same main-thread step,
        /// so the node moves straight from spinner to selected.
        /// </summary>
        private void LayerLoadedAndSelected(GisLayerData layerData) {
            MainThread.BeginInvokeOnMainThread(() => {
                _gisLayerSelection.Add(layerData);
                _loadingGisLayers.Remove(layerData.ID);

                GisLayersSelectionChanged();
            });
        }

        /// <summary>
        /// The owner receives a new list, so changes it makes do not touch _gisLayerSelection. The
        /// badge and the node states are refreshed afterwards.
        /// </summary>
        private void GisLayersSelectionChanged() {
            MainThread.BeginInvokeOnMainThread(() => {
                OnGisLayerSelectionChanged?.Invoke(new List<GisLayerData>(_gisLayerSelection));
                UpdateScrollableGisButtons();
                UpdateGisLayerSelections();
            });
        }

        /// <summary>
        /// Only loaded layers are cleared. Loads still running will add their layers when they
        /// finish. The current category's button is selected again after the clear.
        /// </summary>
        private void ClearLayerSelection() {
            _gisLayerSelection.Clear();
            ScrollableLayerSelectionButtons.SelectedButtonID =
                MapLayerTypeCategoryToGroupButtonID(_selectedCategory);
            GisLayersSelectionChanged();
        }

        /// <summary>
        /// RemoveAll drops every entry with the ID, duplicates included.
        /// </summary>
        private void LayerDeselected(int layerId) {
            _gisLayerSelection.RemoveAll(item => item.ID == layerId);
            GisLayersSelectionChanged();
        }

        /// <summary>
        /// The clear button shows only while at least one layer is selected, and the GIS badge
        /// shows the count. For example, 3 layers give "3", and 0 passes null.
        /// </summary>
        private void UpdateScrollableGisButtons() {
            var clearButton = ScrollableLayerSelectionButtons.Buttons.FirstOrDefault(
                button => (MapLayerTypeCategoryButtonType) button.DataObject ==
                    MapLayerTypeCategoryButtonType.ClearValues);
            ScrollableLayerSelectionButtons.ToggleButtonVisibility(clearButton, _gisLayerSelection.Any());

            var gisButton = ScrollableLayerSelectionButtons.Buttons.FirstOrDefault(
                button => (MapLayerTypeCategoryButtonType) button.DataObject == MapLayerTypeCategoryButtonType.GIS);

            var amount = _gisLayerSelection.Count;
            ScrollableLayerSelectionButtons.SetBadgeValue(gisButton, amount > 0 ? amount.ToString() : null);
        }

        /// <summary>
        /// Sets the Nodes Selection Indicator to the correct selection for all <see cref="ExtendedTreeNode"/>'s in <see cref="_gisItemsFlattened"/>.
        /// Additionally disables the node tree item indicating an active download.
        /// </summary>
        private void UpdateGisLayerSelections() {
            // Recomputes spinner, enabled state and selection for each leaf from the two ID lists.
            foreach (var treeNode in _gisItemsFlattened) {
                var gisCompactItem = (APP_GisCompactItem)treeNode.DataObject;
                var shouldShowSpinner = _loadingGisLayers.Any(x => x == gisCompactItem.ID);
                treeNode.ShowSpinner = shouldShowSpinner;
                treeNode.IsEnabled = !shouldShowSpinner;
                treeNode.IsSelected = _gisLayerSelection.Any(x => x.ID == gisCompactItem.ID) ;
            }
        }
        
        /// <summary>
        /// The ID is marked as loading first. The background task checks that the remote file is
        /// reachable, then loads and parses it. A result that arrives after the sheet closed is
        /// dropped. A null layer, an unreachable file or any exception removes the ID from the
        /// loading list.
        /// </summary>
        private void LoadGisLayer(APP_GisCompactItem item) {
            HasStartedLoadingGisLayer(item.ID);
            
            Task.Run(async () => {
                try {
                    var isAvailable = await DataCache.Instance.CanAccessRemoteFile(item.URL);
                    if (!isAvailable) {
                        LoadingGisLayerFailed(item.ID);
                        return;
                    }

                    var layer = await TryLoadGisLayerData(item.URL);
                    if (_bottomSheetClosed) return;

                    if (layer != null) {
                        LayerLoadedAndSelected(new GisLayerData {
                            Item = item,
                            Layer = layer,
                            BoundingBox = GisUtilities.GetBoundingBox(layer)
                        });
                    }
                    else {
                        LoadingGisLayerFailed(item.ID);
                    }
                }
                catch (Exception e) {
                    CrashReporting.ReportError(e, "Failed to load Gis Layer");
                    LoadingGisLayerFailed(item.ID);
                }
            });
        }

        /// <summary>
        /// Opens the cached zip, reads the gisData element of its data.xml entry, and returns null
        /// on any read error. A missing entry makes entry.Open throw, which the catch also handles.
        /// Errors from GetOrDownload are outside this try and reach LoadGisLayer's catch.
        /// </summary>
        private async Task<GisGeometryLayer> TryLoadGisLayerData(string url) {
            var cachedFile = await DataCache.Instance.GetOrDownload(url);
            var localPath = cachedFile.LocalPath;

            XElement xmlData;

            try {
                using (FileStream zipToOpen = File.OpenRead(localPath)) {
                    using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read)) {
                        var entry = archive.GetEntry("data.xml");
                        using (Stream reader = entry.Open()) xmlData = XDocument.Load(reader).Element("gisData");
                    }
                }
            }
            catch (Exception e) {
                CrashReporting.ReportError(e, "Failed to load Gis Layer");
                return null;
            }

            // Files newer than Max_Gis_Data_Version are not parsed; returning null makes the
            // caller treat the load as failed.
            if (GisGeometryLayer.GetVersionFromXML(xmlData) > Max_Gis_Data_Version) {
                return null;
            }

            return GisGeometryLayer.FromXML(xmlData);
        }

        /// <summary>
        /// The height is assigned only when it differs from the current row height after truncating
        /// to an int, so 300.7 is treated as equal to 300.
        /// </summary>
        public override void ScrollableAreaChanged(int height) {
            if (height != (int) MainGridRowDefinition.Height.Value)
                MainGridRowDefinition.Height = height;
        }
    }
}
