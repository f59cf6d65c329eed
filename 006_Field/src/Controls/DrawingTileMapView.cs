/*
 * Renders a drawing or map as tiles and layers interactive overlays on top of it: rooms, zones,
 * drawing links, markups, GIS geometry, site-walk paths, text signs, a viewport rectangle and a
 * distance and area measuring tool. Bindable properties feed data in through OnPropertyChanged,
 * which rebuilds the matching overlay list under a lock on rendererView and removes the elements
 * added the previous time. Each frame, the Vulkan or OpenGL OnDisplay refreshes zoom-dependent
 * overlays, applies pending zone masks and selection changes, and serves screenshot requests by
 * hiding signs, site walks and markers, rendering, capturing and then restoring them. With Vulkan
 * the back-buffer capture is deferred to OnPostRender. Measuring runs from StartMeasuring to
 * StopMeasuring and is driven by the gizmo callback UpdateGizmo, which snaps positions, adds
 * points and requests a back-buffer capture that later serves as the magnifier texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Controls;
using Common.Resources;
using Common.Utilities;
using Calbedex.GIS.Models;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry2D.Clipper;
using RalsaRo.Util;
using Common.DependencyServices;
using Common.Overlay;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using FFImageLoading.Work;
using MR.Gestures;
using TileEngine.TileProvider;
using Xamarin.Forms;
using BimServer.Rendering.BitmapFont;
using Common.Models;
using LibTessDotNet;
using NLog;
using SelectionMode = Field.ViewModels.SelectionMode;

namespace Field.Controls
{
    public partial class DrawingTileMapView : TileMapView
    {
        /// <summary>
        /// Each bindable property below is one-way with a null or false default; a change reaches
        /// OnPropertyChanged, which dispatches to the Set method that rebuilds the matching overlay
        /// list.
        /// </summary>
        public static readonly BindableProperty DrawingLinksProperty = BindableProperty.Create(nameof(DrawingLinks), typeof(List<APP_DrawingLink>), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty DrawingMarkupsProperty = BindableProperty.Create(nameof(DrawingMarkups), typeof(List<APP_DrawingMarkup>), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty ViewportMinProperty = BindableProperty.Create(nameof(ViewportMin), typeof(Double2?), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty ViewportMaxProperty = BindableProperty.Create(nameof(ViewportMax), typeof(Double2?), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty ZonesProperty = BindableProperty.Create(nameof(Zones), typeof(List<ZoneDrawingPolygon>), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty RoomsProperty = BindableProperty.Create(nameof(Rooms), typeof(List<RoomDrawingPolygon>), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty GisLayersProperty = BindableProperty.Create(nameof(GisLayers), typeof(List<GisLayerData>), typeof(DrawingTileMapView), null, BindingMode.OneWay);
        public static readonly BindableProperty EnableInstrumentationProperty = BindableProperty.Create(nameof(EnableInstrumentation), typeof(bool), typeof(DrawingTileMapView), false, BindingMode.OneWay);

        /// <summary>
        /// Yields 18 when the tile provider is one of the two web map providers and 3 for any other
        /// provider, so callers get a provider-specific zoom cut-off.
        /// </summary>
        public int ZoomThreshold => tileRender.TileProvider is OpenStreetMapTileProviderLatLong || tileRender.TileProvider is MapTilerTileProvider? 18 : 3;

        /// <summary>
        /// Holds the current text sign overlay; SetTextSigns replaces it, and the render methods
        /// update its view size and switch it between dot and full text by zoom.
        /// </summary>
        public TextSignOverlayElement signs;

        private readonly List<PolygonOverlayElement> selectedZones = new List<PolygonOverlayElement>();
        /// <summary>
        /// The room, zone, link and markup lists hold the overlay elements added last time, so each
        /// Set method can remove exactly those before adding the new ones.
        /// </summary>
        private List<OverlayElementBase> rooms;
        private List<OverlayElementBase> zones;
        private List<OverlayElementBase> drawingLinks;
        private List<OverlayElementBase> drawingMarkups;
        /// <summary>
        /// Rectangle outline built by SetViewport from ViewportMin and ViewportMax; kept so the
        /// next call can remove it.
        /// </summary>
        private PolygonOverlayElement viewport;

        private PolygonOverlayElement selectedRoom;

        private bool debugShowAllRooms;
        private uint debugRoomColor = 0x7F000033;
        private bool debugShowAllZones;
        private uint debugZoneColor = 0x7F330000;

        /// <summary>
        /// Event that fires everytime a new frame is rendered
        /// </summary>
        public EventHandler<InstrumentationDisplay> OnInstrumentationChanged;

        /// <summary>
        /// The elements currently drawn for site walks; ClearSiteWalkLines resets it to an empty
        /// list, which DrawSiteWalkLine requires before it can append.
        /// </summary>
        private List<OverlayElementBase> siteWalkLines;
        /// <summary>
        /// Source data for the site-walk lines, kept so the lines can be rebuilt whenever the zoom
        /// changes, because their stroke width is fixed in map units when they are drawn.
        /// </summary>
        private List<CaptureSiteWalkLineResult> siteWalks = new List<CaptureSiteWalkLineResult>();

        /// <summary>
        /// GIS elements for all layers and, separately, the darker elements for selected groups;
        /// each list is removed from the tile renderer before it is rebuilt.
        /// </summary>
        private List<OverlayElementBase> _gisElements;
        private List<OverlayElementBase> _selectedGisElements;

        /// <summary>
        /// Map-space points placed so far by the measuring tool, in click order; consecutive points
        /// form the measured segments.
        /// </summary>
        private List<Double2> measurePoints = new List<Double2>();
        /// <summary>
        /// Polyline through all measure points; measureCurrentLine is the rubber-band segment from
        /// the last point to the moving target.
        /// </summary>
        private PolygonOverlayElement measureLines;
        private PolygonOverlayElement measureCurrentLine;
        private TextSignOverlayElement measureSigns;
        private Measure2DGizmo measureGizmo;

        /// <summary>
        /// Created by StartMeasuring and disposed by StopMeasuring; it shows an area once at least
        /// three points, counting the moving target, exist.
        /// </summary>
        private DrawingAreaMeasurement _areaMeasurement;

        /// <summary>
        /// Holds the marker bitmaps keyed by the integer value of their resource type, so each type
        /// can appear at most once and is removed by that key.
        /// </summary>
        private BitmapOverlayElement BitmapOverlay;

        private TexturedMeshOverlayElement _texturedMeshOverlay;

        /// <summary>
        /// Textures looked up by resource type in GetTexture; the indexer throws if a type has no
        /// entry, and all of them are disposed with the view.
        /// </summary>
        private Dictionary<Common.Resources.ResourceManager.Type, Texture> textures = new Dictionary<ResourceManager.Type, Texture>();

        /// <summary>
        /// Back-buffer capture taken for the measuring magnifier; ShowSpot maps it onto the MapTile
        /// element, and it is disposed before each new capture and with the view.
        /// </summary>
        private Texture ScreenshotTexture;

        /// <summary>
        /// Set by TakeScreenshot and cleared once the JPEG has been produced, by OnDisplay under
        /// OpenGL or by OnPostRender under Vulkan.
        /// </summary>
        private bool takeScreenshot;

        /// <summary>
        /// Set by SetZones so the next rendered frame runs MaskZones once and then clears it.
        /// </summary>
        private bool ZonesUpdated;

        private SelectionMode SelectionMode;

        /// <summary>
        /// takeMeasureScreenshot requests a back-buffer capture for the magnifier;
        /// measureScreenshotReady is set once that capture exists and gates Move handling in
        /// UpdateGizmo.
        /// </summary>
        private bool measureScreenshotReady;
        private bool takeMeasureScreenshot;

        private float CameraAngle;

        /// <summary>
        /// Must be set to true for UpdateSelectedGisGroups to rebuild the selected-group overlays
        /// on the next frame; it is reset to false after the rebuild.
        /// </summary>
        public bool SelectedGisGroupsUpdated { get; set; }

        public BimSelection Selection { get; set; }

        public event EventHandler<byte[]> ScreenshotTaken;

        public List<APP_DrawingLink> DrawingLinks
        {
            get { return (List<APP_DrawingLink>)GetValue(DrawingLinksProperty); }
            set
            {
                SetValue(DrawingLinksProperty, value);
            }
        }
        public List<APP_DrawingMarkup> DrawingMarkups
        {
            get { return (List<APP_DrawingMarkup>)GetValue(DrawingMarkupsProperty); }
            set
            {
                SetValue(DrawingMarkupsProperty, value);
            }
        }
        public Double2? ViewportMin
        {
            get { return (Double2?)GetValue(ViewportMinProperty); }
            set
            {
                SetValue(ViewportMinProperty, value);
            }
        }
        public Double2? ViewportMax
        {
            get { return (Double2?)GetValue(ViewportMaxProperty); }
            set
            {
                SetValue(ViewportMaxProperty, value);
            }
        }
        public List<ZoneDrawingPolygon> Zones
        {
            get { return (List<ZoneDrawingPolygon>)GetValue(ZonesProperty); }
            set
            {
                SetValue(ZonesProperty, value);
            }
        }
        public List<RoomDrawingPolygon> Rooms
        {
            get { return (List<RoomDrawingPolygon>)GetValue(RoomsProperty); }
            set
            {
                SetValue(RoomsProperty, value);
            }
        }
        public List<GisLayerData> GisLayers
        {
            get { return (List<GisLayerData>)GetValue(GisLayersProperty); }
            set
            {
                SetValue(GisLayersProperty, value);
            }
        }
        public bool EnableInstrumentation
        {
            get { return (bool)GetValue(EnableInstrumentationProperty); }
            set
            {
                SetValue(EnableInstrumentationProperty, value);
            }
        }

        /// <summary>
        /// The base handles zone masking when asked; the gizmo gets UpdateGizmo as its callback,
        /// and the dimension and resume handlers flag the magnifier screenshot as stale.
        /// </summary>
        public DrawingTileMapView(SelectionMode selectionMode, bool shouldMaskZones) : base(shouldMaskZones)
        {
            TileRenderInitialized += OnTileRenderInitialized;
            ScreenDimensionsChanged += OnScreenDimensionsChanged;
            measureGizmo = new Measure2DGizmo(this, rendererView, UpdateGizmo);
            RenderLoopResume += OnRenderLoopResume;
            SelectionMode = selectionMode;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Runs after the base so the stored value is already updated; each case rebuilds only
            // the overlay tied to the changed property.
            switch (propertyName)
            {
                case nameof(DrawingLinks):
                    SetDrawingLinks(DrawingLinks);
                    break;
                case nameof(DrawingMarkups):
                    SetDrawingMarkups(DrawingMarkups);
                    break;
                case nameof(Zones):
                    SetZones(Zones);
                    break;
                case nameof(ViewportMin):
                case nameof(ViewportMax):
                    // Either viewport corner may change alone, so the rectangle is redrawn only
                    // when both corners have values.
                    if (ViewportMin.HasValue && ViewportMax.HasValue)
                        SetViewport(ViewportMin.Value, ViewportMax.Value);
                    break;
                case nameof(Rooms):
                    SetRooms(Rooms);
                    break;
                case nameof(GisLayers):
                    DrawGisLayers();
                    break;
            }
        }

        /// <summary>
        /// Only sets a flag; the capture happens during the frame that RequestRefresh triggers, and
        /// the JPEG is delivered through ScreenshotTaken.
        /// </summary>
        public void TakeScreenshot()
        {
            takeScreenshot = true;
            RequestRefresh();
        }

        public override void Dispose()
        {
            // Markup and sign overlays are removed before the tile cleanup and the unsubscription
            // from dimension changes.
            if (drawingMarkups != null)
            {
                RemoveOverlayElement(drawingMarkups);
            }

            if (signs != null)
            {
                RemoveOverlayElement(signs);
            }

            StopMeasuring();
            tileRender?.CleanupTiles();
            ScreenDimensionsChanged -= OnScreenDimensionsChanged;
            // Freeing is queued on the UI thread after the measuring teardown.
            Device.BeginInvokeOnMainThread(() =>
            {
                ScreenshotTexture?.Dispose();
                foreach (var texture in textures.Values)
                {
                    texture.Dispose();
                }
                base.Dispose();
            });
        }

        #region Vulkan

        /// <summary>
        /// Used only when zone masking is enabled: it sizes the tile renderer to physical pixels
        /// and draws the zone polygons into the stencil before the main pass.
        /// </summary>
        public override void OnPreRender(IVulkanRenderer renderer, object commandBuffer, Rectangle rect)
        {
            if (tileRender != null)
            {
                if (ShouldMaskZones)
                {
                    lock (rendererView)
                    {
                        var width = (int)rect.Width;
                        var height = (int)rect.Height;
                        // Converts view-pixel size to the renderer's physical pixels, so the
                        // stencil matches the tile renderer's resolution.
                        var scale = PixelScale() / VulkanRenderer.PhysicalPixelScale();
                        tileRender.Width = (int)(width * scale);
                        tileRender.Height = (int)(height * scale);

                        var maskElements = CreateStencilMaskZones();

                        tileRender.DrawZoneMasks(commandBuffer, PixelScale(), renderer.Render2DMeshes, maskElements, renderer.UploadGpuMesh);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the sign drawing mode before the base records the render graph, so the recorded
        /// frame uses the same zoom rules as OnDisplay.
        /// </summary>
        public override void RecordRenderGraph(IRenderGraph renderGraph, IRenderGraphBuilder2D renderGraphBuilder2D, Rectangle viewportExtent)
        {
            var scaledSize = new Int2((int)rendererView.Width, (int)rendererView.Height);
            if (signs != null)
            {
                signs.ViewSize = scaledSize;
                // Item selections switch to full text from 1.5 levels below the provider maximum,
                // other selections from 80% of it; with a maximum of 20 the thresholds are 18.5
                // and 16.
                if (Selection.LocationType == LocationType.Item)
                {
                    signs.DrawingMode = tileRender.ZoomLevel < base.TileProvider.MaxZoomLevel - 1.5f ? TextDrawingMode.Dot : TextDrawingMode.Full;
                }
                else
                {
                    signs.DrawingMode = tileRender.ZoomLevel < base.TileProvider.MaxZoomLevel - (0.2 * base.TileProvider.MaxZoomLevel) ? TextDrawingMode.Dot : TextDrawingMode.Full;
                }
            }
            base.RecordRenderGraph(renderGraph, renderGraphBuilder2D, viewportExtent);
        }

        /// <summary>
        /// Vulkan frame: prepares overlays, renders, and when a screenshot is pending renders again
        /// once signs and site walks are back; the capture itself happens in OnPostRender.
        /// </summary>
        protected override void OnDisplay(IVulkanRenderer renderer, Rectangle rect, object commandBuffer)
        {
            lock (rendererView)
            {
                var scaledSize = new Int2((int)rendererView.Width, (int)rendererView.Height);
                if (signs != null)
                {
                    signs.ViewSize = scaledSize;
                    if (Selection.LocationType == LocationType.Item)
                    {
                        signs.DrawingMode = tileRender.ZoomLevel < base.TileProvider.MaxZoomLevel - 1.5f
                            ? TextDrawingMode.Dot
                            : TextDrawingMode.Full;
                    }
                    else
                    {
                        signs.DrawingMode = tileRender.ZoomLevel < base.TileProvider.MaxZoomLevel - (0.2 * base.TileProvider.MaxZoomLevel)
                            ? TextDrawingMode.Dot
                            : TextDrawingMode.Full;
                    }

                    // Signs are hidden for the frame that will be captured and shown again once
                    // the base has rendered it.
                    if (takeScreenshot || takeMeasureScreenshot)
                    {
                        signs.Visible = false;
                    }
                }

                // Links are rebuilt every frame because their shape and size depend on the current
                // zoom level.
                if (drawingLinks?.Count > 0)
                {
                    SetDrawingLinks(DrawingLinks);
                }

                UpdateSelectedGisGroups();

                if (ShouldMaskZones && ZonesUpdated)
                {
                    MaskZones();
                    ZonesUpdated = false;
                }

                // Site walks are redrawn after a zoom change so their map-unit stroke width
                // matches the new zoom; during a screenshot they are cleared so the image excludes
                // them.
                if (!takeScreenshot && HasChangedZoom && siteWalks != null && siteWalks.Any())
                {
                    RedrawSiteWalks();
                }
                else if (takeScreenshot && ((siteWalkLines != null && siteWalkLines.Any()) || (siteWalks != null && siteWalks.Any())))
                {
                    ClearSiteWalkLines();
                }

                base.OnDisplay(renderer, rect, commandBuffer);

                // Publishes the latest, median and 99th-percentile 2D render times in milliseconds
                // on every frame while enabled.
                if (EnableInstrumentation)
                {
                    renderer.EnableInstrumentation();
                    var instrumentation = renderer.GetInstrumentation();
                    var record = new InstrumentationDisplay
                    {
                        LastRenderTime2d = instrumentation.GetMostRecentRenderTime().TotalMilliseconds,
                        MedianRenderTime2d = instrumentation.GetPercentileRenderTime(0.5f).TotalMilliseconds,
                        RenderTime992d = instrumentation.GetPercentileRenderTime(0.99f).TotalMilliseconds,
                    };
                    OnInstrumentationChanged?.Invoke(this, record);                    
                }
                else
                {
                    renderer.DisableInstrumentation();
                }

                // Set when anything hidden for the capture was restored, so one more render brings
                // the visible frame up to date.
                bool renderSecond = false;

                if (takeMeasureScreenshot || takeScreenshot)
                {
                    if (signs != null)
                    {
                        signs.Visible = true;
                        renderSecond = true;
                    }

                    if (siteWalks != null && siteWalks.Any())
                    {
                        RedrawSiteWalks();
                        renderSecond = true;
                    }
                }

                // The !UseVulkan guard means this branch never runs in the Vulkan overload;
                // OnPostRender performs the capture there.
                if (takeMeasureScreenshot && !UseVulkan)
                {
                    takeMeasureScreenshot = false;
                    ScreenshotTexture?.Dispose();
                    ScreenshotTexture = renderer.BackBufferToTexture();
                    measureScreenshotReady = true;
                    RedrawMeasurementOverlays(drawSigns: false);
                    _areaMeasurement?.Show();
                }

                if (takeScreenshot)
                {
                    // The marker being placed is removed and the frame re-rendered so the
                    // screenshot shows the location without it.
                    if (SelectionMode == SelectionMode.StartLocation)
                    {
                        HideSpot(ResourceManager.Type.StartMarker);
                        base.OnDisplay(renderer, rect, commandBuffer);
                    }
                    else if (SelectionMode == SelectionMode.EndLocation)
                    {
                        HideSpot(ResourceManager.Type.EndMarker);
                        base.OnDisplay(renderer, rect, commandBuffer);
                    }

                    if (!UseVulkan)
                    {
                        takeScreenshot = false;
                        var image = renderer.BackBufferToJpeg();
                        ScreenshotTaken?.Invoke(this, image);
                    }
                }

                if (renderSecond && !UseVulkan)
                {
                    base.OnDisplay(renderer, rect, commandBuffer);
                }
            }
        }

        #endregion
        
        /// <summary>
        /// A size change invalidates the magnifier image, so the next StartMove takes a new
        /// capture.
        /// </summary>
        public void OnScreenDimensionsChanged(object sender, EventArgs eventArgs)
        {
            measureGizmo.RetakeScreenShot = true;
        }

        #region OpenGL

        /// <summary>
        /// OpenGL frame: same sequence as the Vulkan overload, but the back buffer is read here, so
        /// the screenshot flags are cleared before OnPostRender runs.
        /// </summary>
        protected override void OnDisplay(IOpenGlRenderer renderer, Rectangle rect)
        {
            lock (rendererView)
            {
                var scaledSize = new Int2((int)rendererView.Width, (int)rendererView.Height);
                if (signs != null)
                {
                    signs.ViewSize = scaledSize;
                    if (Selection.LocationType == LocationType.Item)
                    {
                        signs.DrawingMode = tileRender.ZoomLevel < base.TileProvider.MaxZoomLevel - 1.5f
                            ? TextDrawingMode.Dot
                            : TextDrawingMode.Full;
                    }
                    else
                    {
                        signs.DrawingMode = tileRender.ZoomLevel < base.TileProvider.MaxZoomLevel - (0.2 * base.TileProvider.MaxZoomLevel)
                            ? TextDrawingMode.Dot
                            : TextDrawingMode.Full;
                    }

                    if (takeScreenshot || takeMeasureScreenshot)
                    {
                        signs.Visible = false;
                    }
                }

                if (drawingLinks?.Count > 0)
                {
                    SetDrawingLinks(DrawingLinks);
                }

                UpdateSelectedGisGroups();

                if (ShouldMaskZones && ZonesUpdated)
                {
                    MaskZones();
                    ZonesUpdated = false;
                }

                if (!takeScreenshot && HasChangedZoom && siteWalks != null && siteWalks.Any())
                {
                    RedrawSiteWalks();
                }
                else if (takeScreenshot && ((siteWalkLines != null && siteWalkLines.Any()) || (siteWalks != null && siteWalks.Any())))
                {
                    ClearSiteWalkLines();
                }

                base.OnDisplay(renderer, rect);

                var renderSecond = false;

                if (takeMeasureScreenshot || takeScreenshot)
                {
                    if (signs != null)
                    {
                        signs.Visible = true;
                        renderSecond = true;
                    }

                    if (siteWalks != null && siteWalks.Any())
                    {
                        RedrawSiteWalks();
                        renderSecond = true;
                    }
                }

                // Captures the frame without measuring overlays for the magnifier, then redraws
                // the measurement lines without distance signs and shows the area measurement
                // again.
                if (takeMeasureScreenshot && !UseVulkan)
                {
                    takeMeasureScreenshot = false;
                    ScreenshotTexture?.Dispose();
                    ScreenshotTexture = renderer.BackbufferToTexture();
                    measureScreenshotReady = true;
                    RedrawMeasurementOverlays(drawSigns: false);
                    _areaMeasurement?.Show();
                }

                if (takeScreenshot)
                {
                    if (SelectionMode == SelectionMode.StartLocation)
                    {
                        HideSpot(ResourceManager.Type.StartMarker);
                        base.OnDisplay(renderer, rect);
                    }
                    else if (SelectionMode == SelectionMode.EndLocation)
                    {
                        HideSpot(ResourceManager.Type.EndMarker);
                        base.OnDisplay(renderer, rect);
                    }

                    // Reads the frame rendered just above, after signs, site walks and the placed
                    // marker were hidden, then hands the JPEG to subscribers.
                    if (!UseVulkan)
                    {
                        takeScreenshot = false;
                        var image = renderer.BackbufferToJpeg();
                        ScreenshotTaken?.Invoke(this, image);
                    }
                }

                // Restores the on-screen frame with signs and site walks visible after the
                // capture.
                if (renderSecond && !UseVulkan)
                {
                    base.OnDisplay(renderer, rect);
                }
            }
        }

        /// <summary>
        /// Performs the captures that OnDisplay leaves pending, which happens with Vulkan; under
        /// OpenGL OnDisplay has already cleared both flags.
        /// </summary>
        public override void OnPostRender()
        {
            if (takeMeasureScreenshot)
            {
                takeMeasureScreenshot = false;
                ScreenshotTexture?.Dispose();
                ScreenshotTexture = UseVulkan ? VulkanRenderer.BackBufferToTexture() : OpenGlRenderer.BackbufferToTexture();
                measureScreenshotReady = true;
                RedrawMeasurementOverlays(drawSigns: false);
                _areaMeasurement?.Show();
            }

            if (takeScreenshot)
            {
                takeScreenshot = false;
                var image = UseVulkan ? VulkanRenderer.BackBufferToJpeg() : OpenGlRenderer.BackbufferToJpeg();
                ScreenshotTaken?.Invoke(this, image);
            }

            // After a swapchain recreation the magnifier image is stale and the measuring overlays
            // need redrawing, so both are refreshed while the gizmo is visible.
            if (UseVulkan && measureGizmo.IsVisible && VulkanRenderer.HasRecreatedSwapChain())
            {
                measureGizmo.RetakeScreenShot = true;

                // Workaround for cleared measurementpoints and signs caused by recreation of swapchain.
                RedrawMeasurementOverlays(drawSigns: true);
            }
        }

        #endregion

        #region Tile map view

        /// <summary>
        /// Groups are batched by color so each color produces one set of overlays; the color is
        /// darkened by dividing each channel by 1.5, for example 0x336699 becomes 0x224466.
        /// </summary>
        private void UpdateSelectedGisGroups()
        {
            if (!SelectedGisGroupsUpdated)
            {
                return;
            }

            if (_selectedGisElements != null)
            {
                tileRender.RemoveOverlayElements(_selectedGisElements);
            }

            _selectedGisElements = new List<OverlayElementBase>();

            // A null selection yields an empty grouping, so the old selected overlays are removed
            // and none are added.
            var groupsByColor = Selection.SelectedGisGroups?.GroupBy(group => group.Color) ?? new List<IGrouping<int, GisGroupData>>();
            foreach (var gisGroupsSameColorGeneric in groupsByColor)
            {
                var gisGroupsSameColor = gisGroupsSameColorGeneric.ToList();
                if (gisGroupsSameColor.Any())
                {
                    uint colorToUse = (uint)gisGroupsSameColor.First().Color;
                    var darkenAmount = 1.5f;

                    var red = (colorToUse & 0x00FF0000) >> 16;
                    var green = (colorToUse & 0x0000FF00) >> 8;
                    var blue = colorToUse & 0xFF;

                    var newRed = (uint)(red / darkenAmount) << 16;
                    var newGreen = (uint)(green / darkenAmount) << 8;
                    var newBlue = (uint)(blue / darkenAmount);

                    // Only the three low bytes are recombined, so the top byte of the result is
                    // zero before CreateGisOverlayElements adds its own.
                    colorToUse = newRed | newGreen | newBlue;
                    var allGroups = gisGroupsSameColor.Select(group => group.Group).ToList();

                    CreateGisOverlayElements(allGroups, _selectedGisElements, colorToUse);
                }
            }

            SelectedGisGroupsUpdated = false;
        }

        /// <summary>
        /// Returns the zoom at which the shorter side in physical pixels is covered by whole tiles:
        /// log2 of the rounded-up tile count, since 1.44269504089 is 1/ln 2. For 600 by 800 at
        /// pixel scale 2 with 256-pixel tiles, ceil(4.6875) is 5, giving about 2.32.
        /// </summary>
        public double? DefaultZoomLevel()
        {
            if (Width < 0 || Height < 0)
            {
                return null;
            }

            return Math.Log(Math.Ceiling(Math.Min(Width, Height) * PixelScale() / TileProvider.TileSize)) * 1.44269504089;
        }

        /// <summary>
        /// After tile initialization the existing bitmap and textured-mesh overlays are re-attached
        /// with the current provider at origin zero; the textured-mesh overlay is created on first
        /// use.
        /// </summary>
        private void OnTileRenderInitialized(object sender, EventArgs eventArgs)
        {
            if (BitmapOverlay != null)
            {
                BitmapOverlay.TileProvider = TileProvider;
                BitmapOverlay.Origin = Double2.Zero;
                AddOverlayElement(BitmapOverlay);
            }

            if (_texturedMeshOverlay != null)
            {
                _texturedMeshOverlay.TileProvider = TileProvider;
                _texturedMeshOverlay.Origin = Double2.Zero;
                AddOverlayElement(_texturedMeshOverlay);
            }
            else
            {
                SetupTexturedMeshOverlay();
            }
        }

        /// <summary>
        /// Resuming the render loop invalidates the magnifier image, so the next gizmo drag retakes
        /// it.
        /// </summary>
        private void OnRenderLoopResume(object sender, EventArgs eventArgs)
        {
            measureGizmo.RetakeScreenShot = true;
        }

        /// <summary>
        /// Rebuilds the overlays for every layer in its own color; the selected-group overlays are
        /// removed too and come back only when SelectedGisGroupsUpdated is set.
        /// </summary>
        public void DrawGisLayers()
        {
            if (GisLayers == null)
            {
                return;
            }

            lock (rendererView)
            {
                if (_gisElements != null)
                {
                    tileRender.RemoveOverlayElements(_gisElements);
                }

                if (_selectedGisElements != null)
                {
                    tileRender.RemoveOverlayElements(_selectedGisElements);
                }

                _gisElements = new List<OverlayElementBase>();

                foreach (var gisLayer in GisLayers)
                {
                    var color = (uint)gisLayer.Item.Color;
                    CreateGisOverlayElements(gisLayer.Layer.Groups, _gisElements, color);
                }

                RequestRefresh();
            }
        }

        /// <summary>
        /// Merges every group's polygons into one filled element, every line into one stroked
        /// element and every point into one circle element, each tagged with its own element type
        /// and added to the renderer and to overlayElementGroup.
        /// </summary>
        private void CreateGisOverlayElements(List<GisGeometryGroup> gisGroupsSameColor, List<OverlayElementBase> overlayElementGroup, uint color)
        {
            // Ex: 0x33224466
            var darkenAmount = 2u;
            // Each channel is halved for the circle outlines: 0x336699 gives 0x19, 0x33 and 0x4C,
            // so the top byte is forced to 0xFF and the result is 0xFF19334C.
            var darkenColor = (((color & 0xFF0000) >> 16 )/ darkenAmount) << 16;
            darkenColor |= (((color & 0x00FF00) >> 8) / darkenAmount) << 8;
            darkenColor |= (color & 0x0000FF) / darkenAmount;
            darkenColor |= 0xFF000000;

            var vertices = new List<Double2>();
            var indices = new List<int>();
            var outlineIndices = new List<List<int>>();

            var lineVertices = new List<Double2>();
            var lineVerticesControl = new List<Double2>();
            var outlineIndices2 = new List<List<int>>();

            int vertexOffset = 0;
            int vertexOffsetLines = 0;
            
            foreach (var gisGroup in gisGroupsSameColor)
            { 
                if (gisGroup.Polygons.Count > 0)
                {
                    foreach (var generalPolygon in gisGroup.Polygons)
                    {
                        var polyPoints = new List<Double2>();
                        // The Where clause reads polyPoints while it grows, so each point is
                        // compared with the last point kept and consecutive duplicates within
                        // float.Epsilon are dropped.
                        foreach (var outerGeneralPolygonPoint in generalPolygon.OuterPolygon.Points.Where(point => polyPoints.Count == 0 || polyPoints.Last().Dist(point) > float.Epsilon))
                        {
                            polyPoints.Add(outerGeneralPolygonPoint);
                        }

                        var subjects = new ClipperWrapper(polyPoints);

                        // Remove the holes
                        foreach (var innerPoly in generalPolygon.InnerPolygons)
                        {
                            // Each inner ring is combined with the running result through the
                            // clipper, and the outcome replaces subjects for the next ring.
                            subjects = new ClipperWrapper(innerPoly.Points).Difference(subjects);
                        }

                        var polygonMap = subjects.ToDouble2();
                        // Triangle indices refer to the rings of polygonMap in order, so they are
                        // shifted by vertexOffset to address this polygon's slice of the shared
                        // vertex list.
                        var verticesChunk = Mesher2DLibTess.Triangulate(polygonMap, WindingRule.EvenOdd).ToList();

                        for (var i = 0; i < verticesChunk.Count; i++)
                        {
                            verticesChunk[i] += vertexOffset;
                        }
                        indices.AddRange(verticesChunk);

                        // Rings are appended in the same order the triangulator used; each ring
                        // also gets an outline index list. For example, after a four-point ring
                        // the next ring starts at index 4.
                        foreach (var polygon in polygonMap)
                        {
                            vertices.AddRange(polygon);

                            var outlineIndices1 = new List<int>(polygon.Count);
                            for (int i = 0; i < polygon.Count; i++)
                            {
                                outlineIndices1.Add(i + vertexOffset);
                            }
                            outlineIndices.Add(outlineIndices1);

                            vertexOffset += polygon.Count;
                        }
                    }
                }

                foreach (var line in gisGroup.Lines)
                {
                    var linePoints = new List<Double2>();
                    foreach (var linePoint in line.Points.Where(linePoint => linePoints.Count == 0 || linePoints.Last().Dist(linePoint) > float.Epsilon))
                    {
                        linePoints.Add(linePoint);
                    }

                    if (linePoints.Any())
                    {
                        // The last point is added twice, so each line contributes its count plus
                        // one vertices; three points give indices offset through offset+3.
                        lineVerticesControl.AddRange(linePoints);
                        lineVerticesControl.Add(linePoints.Last());

                        var points = linePoints.Count + 1;
                        var outlineIndices1 = new List<int>(points);
                        for (int i = 0; i < points; i++)
                        {
                            outlineIndices1.Add(i + vertexOffsetLines);
                        }
                        outlineIndices2.Add(outlineIndices1);

                        vertexOffsetLines += points;
                    }
                }

                // A group's standalone points are collected here and later drawn as circles rather
                // than lines.
                lineVertices.AddRange(gisGroup.Points);
            }

            if (vertices.Any())
            {
                // The fill uses 0x70 in the top byte and the outline 0xFF, both over the same
                // low-byte color.
                var polygonOverlayElement = new PolygonOverlayElement(TileProvider, vertices, indices, outlineIndices, 0x70000000 | color, 0xFF000000 | color, true);
                polygonOverlayElement.OverlayElementType = OverlayElementType.KeyFramed;
                tileRender.AddOverlayElement(polygonOverlayElement);
                overlayElementGroup.Add(polygonOverlayElement);
            }

            if (outlineIndices2.Any())
            {
                // Lines get no triangles, only outline strips with a stroke width of 2.
                var polygonOverlayElement = new PolygonOverlayElement(TileProvider, lineVerticesControl, new List<int>(), outlineIndices2, null, 0xFF000000 | color, false) { StrokeWidth = 2};
                polygonOverlayElement.OverlayElementType = OverlayElementType.Wall;
                tileRender.AddOverlayElement(polygonOverlayElement);
                overlayElementGroup.Add(polygonOverlayElement);
            }
            
            if (lineVertices.Any())
            {
                var circleOverlayElement = new ColoredCircleOverlayElement(TileProvider);
                circleOverlayElement.OverlayElementType = OverlayElementType.Door;
                foreach (var circlePosition in lineVertices)
                {
                    circleOverlayElement.AddCircle(circlePosition, 0x70000000 | color, darkenColor);
                }
                
                tileRender.AddOverlayElement(circleOverlayElement);
                overlayElementGroup.Add(circleOverlayElement);
            }
        }

        /// <summary>
        /// Removes the drawn site-walk elements and starts a new empty list; the source data in
        /// siteWalks is kept.
        /// </summary>
        private void ClearSiteWalkLines()
        {
            lock (rendererView)
            {
                if (siteWalkLines != null)
                {
                    tileRender.RemoveOverlayElements(siteWalkLines);
                }

                siteWalkLines = new List<OverlayElementBase>();
                RequestRefresh();
            }
        }

        private void DrawSiteWalks()
        {
            lock (rendererView)
            {
                // The stroke is five level-0 pixel sizes halved per zoom level, so it stays about
                // five pixels wide at the current zoom; at PixelSizeLevel0 1 and zoom 3 it is
                // 0.625 map units.
                var strokeWidth = 5 * TileProvider.PixelSizeLevel0 / Math.Pow(2, ZoomLevel);
                foreach (var siteWalk in siteWalks)
                {
                    DrawSiteWalkLine(siteWalk.Positions, CalbedexColors.ColorToUInt(siteWalk.LineColor), strokeWidth);
                }
                RequestRefresh();
            }
        }

        private void RedrawSiteWalks()
        {
            ClearSiteWalkLines();
            DrawSiteWalks();
        }

        /// <summary>
        /// The polyline is turned into a triangle strip of the given width and added as an opaque
        /// element; siteWalkLines must already exist, which ClearSiteWalkLines ensures.
        /// </summary>
        private void DrawSiteWalkLine(List<Double2> lineVertices, uint color, double strokeWidth)
        {
            var polyLine = MeshUtilities.TriangulatePolyline(lineVertices, strokeWidth);
            var siteWalkLineOverlay = new PolygonOverlayElement(TileProvider, polyLine, false, 0xFF000000 | color, null, false, MeshUtilities.LineSmoothingLevel.Soft);
            tileRender.AddOverlayElement(new List<OverlayElementBase> { siteWalkLineOverlay }, true);

            siteWalkLines.Add(siteWalkLineOverlay);
        }

        /// <summary>
        /// A null list is treated as empty, so passing null removes all site-walk lines.
        /// </summary>
        public void SetSiteWalkLines(List<CaptureSiteWalkLineResult> siteWalks)
        {
            this.siteWalks = siteWalks ?? new List<CaptureSiteWalkLineResult>();
            RedrawSiteWalks();
        }

        /// <summary>
        /// Each tuple supplies text, map position, color and a final value passed through to
        /// AddSign; the previous element is replaced and its drawing mode is kept.
        /// </summary>
        public void SetTextSigns(List<(string, Double2, uint, uint)> textSigns)
        {
            lock (rendererView)
            {
                var drawingMode = signs?.DrawingMode ?? TextDrawingMode.Full;
                if (signs != null)
                {
                    tileRender.RemoveOverlayElement(signs);
                    signs = null;
                }
                // View size starts at 1 by 1 and is corrected by the next render, which sets it
                // from rendererView.
                signs ??= new TextSignOverlayElement(TileProvider, font)
                {
                    ViewSize = new Int2(1, 1),
                    DrawingMode = drawingMode,
                };


                foreach (var textSign in textSigns)
                {
                    signs.AddSign(textSign.Item1, textSign.Item2, textSign.Item3, false, null, textSign.Item4);
                }

                tileRender.AddOverlayElement(signs);
            }
        }

        /// <summary>
        /// Ignored until a renderer exists; a point within 0.001 of the last point, measured by
        /// BimUtilities.GetDistance, is dropped so double taps add no zero-length segment.
        /// </summary>
        private void AddMeasurePoint(Double2 point)
        {
            if (OpenGlRenderer == null && VulkanRenderer == null)
            {
                return;
            }

            if (measurePoints.Count == 0 || Field.Utilities.BimUtilities.GetDistance(Selection,point, measurePoints.Last()) > 0.001)
            {
                measurePoints.Add(point);
            }
        }

        /// <summary>
        /// Rebuilds the point markers, the polyline and optionally the per-segment distance signs
        /// from measurePoints; targetPoint is the unconfirmed cursor position, counted only for the
        /// area polygon.
        /// </summary>
        private void RedrawMeasurementOverlays(Double2? targetPoint = null, bool drawSigns = true)
        {
            lock (rendererView)
            {
                SetupBitmapOverlay();
                if (measurePoints.Count + (targetPoint.HasValue ? 1 : 0) >= 3)
                {
                    _areaMeasurement.UpdateAreaPolygon(measurePoints, targetPoint);
                }

                // Removes all measure-point bitmaps at once by their shared key; each point then
                // re-adds one.
                BitmapOverlay.RemoveBitmap((int)ResourceManager.Type.MeasurePoint);
                var bitmap = GetTexture(ResourceManager.Type.MeasurePoint);
                int spotSize = ResourceManager.GetTextureSize(ResourceManager.Type.MeasurePoint);
                Double2? lastPos = null;

                if (measureLines != null)
                {
                    tileRender.RemoveOverlayElement(measureLines);
                    tileRender.RemoveOverlayElement(measureSigns);
                }

                measureSigns = new TextSignOverlayElement(TileProvider, font) { Depth = 32267.0f };
                var measurePointPositions = new List<Double2>();
                foreach (var pos in measurePoints)
                {
                    var spotSizeVector = new Double2(spotSize, spotSize);
                    measurePointPositions.Add(pos);
                    BitmapOverlay.AddBitmap(pos, bitmap, spotSizeVector, (int)ResourceManager.Type.MeasurePoint);

                    // Each sign sits at the midpoint of its segment, so n points yield n-1
                    // distance labels.
                    if (lastPos.HasValue)
                    {
                        if (drawSigns)
                        {
                            var distFromLastPoint = Field.Utilities.BimUtilities.GetDistance(Selection, lastPos.Value, pos);
                            var center = (pos + lastPos.Value) * 0.5;

                            measureSigns.AddSign(DistanceToString(distFromLastPoint), center, 0xFFEFF7FD);
                        }
                    }
                    lastPos = pos;
                }

                if (measurePointPositions.Any())
                {
                    // An open polyline through all points; a single point still creates an
                    // element, but it has no segment.
                    measureLines = new PolygonOverlayElement(TileProvider, measurePointPositions, false, null, 0xFF000000 | CalbedexColors.ColorToUInt(CalbedexColors.Blue), false, MeshUtilities.LineSmoothingLevel.None)
                    {
                        StrokeWidth = 2,
                        Depth = 32767.0f
                    };
                    tileRender.AddOverlayElement(measureLines);

                    if (drawSigns)
                    {
                        tileRender.AddOverlayElement(measureSigns);
                    }
                }

                if (measurePoints.Count + (targetPoint.HasValue ? 1 : 0) >= 3)
                {
                    _areaMeasurement.UpdateAreaMeasurement();
                }

                RequestRefresh();
            }
        }

        /// <summary>
        /// Formatted with no decimals; metric units are used when the site is missing.
        /// </summary>
        private string DistanceToString(double distance)
        {
            return UnitConversions.FormatDistance(ProjectCache.Instance.Bim.Site?.IsMetric ?? true, distance, "F0", true);
        }

        /// <summary>
        /// Draws the translucent rubber-band segment from the last confirmed point to p; it does
        /// nothing until at least one point exists.
        /// </summary>
        private void UpdateMeasureLine(Double2 p)
        {
            if (OpenGlRenderer == null && VulkanRenderer == null)
            {
                return;
            }

            lock (rendererView)
            {
                if (measurePoints == null || !measurePoints.Any())
                {
                    return;
                }

                var lastPoint = measurePoints.Last();
                if (measureCurrentLine != null)
                {
                    tileRender.RemoveOverlayElement(measureCurrentLine);
                }

                measureCurrentLine = new PolygonOverlayElement(TileProvider, new List<Double2> { p, lastPoint }, false, null, 0x66000000 | CalbedexColors.ColorToUInt(CalbedexColors.Blue), false, MeshUtilities.LineSmoothingLevel.None)
                {
                    StrokeWidth = 2,
                    Depth = 32767.0f
                };
                tileRender.AddOverlayElement(measureCurrentLine);

                RequestRefresh();
            }
        }

        /// <summary>
        /// Switches the Vulkan renderer out of measuring mode at once, while the spots, magnifier,
        /// overlays and area measurement are torn down on the main thread; the start and end
        /// markers are shown again.
        /// </summary>
        public void StopMeasuring()
        {
            lock (rendererView)
            {
                if (UseVulkan)
                {
                    VulkanRenderer.SetIsMeasuring(false);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    HideSpot(
                        ResourceManager.Type.Dot,
                        ResourceManager.Type.MeasurePoint,
                        ResourceManager.Type.Marker,
                        ResourceManager.Type.MeasureTarget);
                    HideTexturedMesh(ResourceManager.Type.MapTile);
                    measureGizmo.IsVisible = false;
                    FullHardwarePixelResolution = false;
                    RemoveMeasureOverlayElements();
                    _areaMeasurement?.Dispose();
                    Animated -= DrawingTileMapView_Animated;
                });

                ShowBitmapElement(ResourceManager.Type.StartMarker, ResourceManager.Type.EndMarker);
            }
        }

        /// <summary>
        /// Passing false keeps the points so the overlays can be redrawn after a fresh magnifier
        /// capture.
        /// </summary>
        private void RemoveMeasureOverlayElements(bool clearMeasurePoints = true)
        {
            if (clearMeasurePoints)
            {
                measurePoints = new List<Double2>();
            }
            if (measureCurrentLine != null)
            {
                tileRender.RemoveOverlayElement(measureCurrentLine);
            }

            if (measureLines != null)
            {
                tileRender.RemoveOverlayElement(measureLines);
            }

            if (measureSigns != null)
            {
                tileRender.RemoveOverlayElement(measureSigns);
            }
            _areaMeasurement?.Hide();
        }

        /// <summary>
        /// Snapping radius and the area helper are prepared before the UI thread places the gizmo
        /// at startPoint, or at the map center, and seeds the first point when one is given.
        /// </summary>
        public void StartMeasuring(Double2? startPoint)
        {
            PrepareSnapping();
            _areaMeasurement = new DrawingAreaMeasurement(TileProvider, font, this, Selection);
            if (UseVulkan)
            {
                VulkanRenderer.SetIsMeasuring(true);
            }
            HideBitmapElement(ResourceManager.Type.StartMarker, ResourceManager.Type.EndMarker);

            Device.BeginInvokeOnMainThread(() =>
            {
                // Subscribing to Animated keeps the handle and marker spots following the gizmo
                // while the map animates.
                Animated += DrawingTileMapView_Animated;
                measureGizmo.Position = startPoint ?? Center;
                measureGizmo.IsVisible = true;
                measureGizmo.RetakeScreenShot = true;
                FullHardwarePixelResolution = true;
                if (startPoint.HasValue)
                {
                    measurePoints.Add(startPoint.Value);
                }

                ShowSpot(measureGizmo.HandlePosition, ResourceManager.Type.Dot);
                ShowSpot(measureGizmo.Position, ResourceManager.Type.Marker);
            });
        }

        private void DrawingTileMapView_Animated(object sender, EventArgs e)
        {
            if (measureGizmo.IsVisible)
            {
                ShowSpot(measureGizmo.HandlePosition, ResourceManager.Type.Dot);
                ShowSpot(measureGizmo.Position, ResourceManager.Type.Marker);
            }
        }
        
        /// <summary>
        /// Map panning is disabled while the gizmo is dragged. Add confirms the snapped point, Move
        /// updates the rubber band, area and magnifier, and StartMove either requests a new
        /// magnifier capture or redraws the overlays without signs.
        /// </summary>
        private void UpdateGizmo(Measure2DGizmo gizmo, Measure2DGizmo.GizmoAction touch)
        {
            touchHandler.Disabled = gizmo.ActiveTouchMovement;
            if (gizmo.IsVisible)
            {
                var snapPosition = UpdateSnap(gizmo.Position) ?? gizmo.Position;
                ShowSpot(gizmo.HandlePosition, ResourceManager.Type.Dot);
                ShowSpot(snapPosition, ResourceManager.Type.Marker);

                switch (touch)
                {
                    case Measure2DGizmo.GizmoAction.Add:
                        AddMeasurePoint(snapPosition);
                        RedrawMeasurementOverlays();
                        HideSpot(ResourceManager.Type.MeasureTarget);
                        HideTexturedMesh(ResourceManager.Type.MapTile);
                        break;
                    case Measure2DGizmo.GizmoAction.Move:
                        // Move is skipped until the magnifier capture exists, unless the Vulkan
                        // renderer draws through the render graph.
                        if (!measureScreenshotReady && (VulkanRenderer == null || !VulkanRenderer.IsUsingRenderGraph()))
                        {
                            break;
                        }
                        // With two confirmed points plus the moving target, the live area polygon
                        // already has three vertices.
                        if (measurePoints.Count + 1 >= 3)
                        {
                            lock (rendererView)
                            {
                                _areaMeasurement.UpdateAreaPolygon(measurePoints, snapPosition);
                                _areaMeasurement.UpdateAreaMeasurement();
                            }
                        }
                        UpdateMeasureLine(snapPosition);
                        ShowSpot(snapPosition, ResourceManager.Type.MapTile);
                        ShowSpot(snapPosition, ResourceManager.Type.MeasureTarget);

                        break;
                    case Measure2DGizmo.GizmoAction.StartMove:
                        // Everything drawn for measuring is removed, keeping the points, so the
                        // next frame captures a clean back buffer; OnDisplay or OnPostRender then
                        // redraws the overlays.
                        if (measureGizmo.RetakeScreenShot)
                        {
                            HideSpot(
                                ResourceManager.Type.Dot,
                                ResourceManager.Type.Marker,
                                ResourceManager.Type.MeasurePoint,
                                ResourceManager.Type.MeasureTarget
                            );
                            HideTexturedMesh(ResourceManager.Type.MapTile);
                            lock (rendererView)
                            {
                                RemoveMeasureOverlayElements(false);
                                
                                measureScreenshotReady = false;
                                takeMeasureScreenshot = true;
                                RetakeScreenshot = true;
                                measureGizmo.RetakeScreenShot = false;
                            }
                        }
                        else
                        {
                            RedrawMeasurementOverlays(drawSigns: false);
                        }
                        
                        break;
                }
            }
        }
        #endregion

        private void PrepareSnapping()
        {
            Selection.SnapLookup?.SetSnapPixelRadius(MagnifierZoomFactor);
        }

        /// <summary>
        /// All points except the last confirmed one are passed as snap candidates; with three
        /// points the first two are offered, and with zero or one none are.
        /// </summary>
        private Double2? UpdateSnap(Double2 point)
        {
            if (Selection?.SnapLookup == null)
            {
                return null;
            }

            Selection.SnapLookup.UpdateSnapMapRadius(TileProvider, ZoomLevel);
            var previousSnapPoints = measurePoints.Take(Math.Max(measurePoints.Count - 1, 0)).ToList();
            var snapPoint = Selection.SnapLookup.GetSnappingPoint(point, previousSnapPoints);
            return snapPoint;
        }

        #region Object Selection Drawing

        /// <summary>
        /// MapTile shows the magnifier from ScreenshotTexture, or a 1-by-1 placeholder before a
        /// capture; CameraDirection is a rotated textured mesh; every other type is a bitmap keyed
        /// by type.
        /// </summary>
        public void ShowSpot(Double2 position, ResourceManager.Type type, float angle = 0)
        {
            if (OpenGlRenderer == null && VulkanRenderer == null)
            {
                return;
            }

            lock (rendererView)
            {
                SetupBitmapOverlay();
                CameraAngle = angle;
                var spotSize = ResourceManager.GetTextureSize(type);
                var bitmap = GetTexture(type);
                // The bitmap for this type is removed first, so repeated calls move the spot
                // instead of stacking copies.
                HideSpot(type);
                if (type == ResourceManager.Type.MapTile)
                {
                    if (_texturedMeshOverlay.Exists(type))
                    {
                        _texturedMeshOverlay.UpdateTexturedMeshElement(position, new Double2(spotSize, spotSize), 0, type);
                    }
                    else
                    {
                        _texturedMeshOverlay.AddTexturedMeshElement(position, ScreenshotTexture ?? Texture.CreatePlaceHolderTexture(1, 1, ResourceManager.GetResource(ResourceManager.Type.Placeholder)), new Double2(spotSize, spotSize), new Double2(1, 1), 0, type);
                    }
                }
                else if(type == ResourceManager.Type.CameraDirection)
                {
                    if (_texturedMeshOverlay.Exists(type))
                    {
                        // The angle is offset by a quarter turn, so an input of π/2 draws the
                        // texture unrotated.
                        _texturedMeshOverlay.UpdateTexturedMeshElement(position, new Double2(spotSize, spotSize), CameraAngle - (float)Math.PI * 0.5f, type);
                    }
                    else
                    {
                        _texturedMeshOverlay.AddTexturedMeshElement(position, bitmap, new Double2(spotSize, spotSize), new Double2(2, 2), CameraAngle - (float)Math.PI * 0.5f, type);
                    }
                }
                else
                {
                    var spotSizeVector = new Double2(spotSize, spotSize);
                    BitmapOverlay.AddBitmap(position, bitmap, spotSizeVector, (int)type);
                }

                RequestRefresh();
            }
        }

        /// <summary>
        /// Removes bitmaps entirely, unlike HideBitmapElement, which only hides them so
        /// ShowBitmapElement can bring them back.
        /// </summary>
        public void HideSpot(params ResourceManager.Type[] types)
        {
            lock (rendererView)
            {
                foreach (var type in types)
                {
                    BitmapOverlay?.RemoveBitmap((int)type);
                }
            }
        }

        public void HideTexturedMesh(params ResourceManager.Type[] types)
        {
            lock (rendererView)
            {
                _texturedMeshOverlay?.RemoveElements(types);
            }
        }

        public void HideBitmapElement(params ResourceManager.Type[] types)
        {
            lock (rendererView)
            {
                foreach (var type in types)
                {
                    BitmapOverlay?.HideBitmap((int)type);
                }
            }
        }

        public void ShowBitmapElement(params ResourceManager.Type[] types)
        {
            lock (rendererView)
            {
                foreach (var type in types)
                {
                    BitmapOverlay?.ShowBitmap((int)type);
                }
            }
        }

        private void SetupTexturedMeshOverlay()
        {
            lock (rendererView)
            {
                _texturedMeshOverlay = new TexturedMeshOverlayElement(TileProvider);
                AddOverlayElement(_texturedMeshOverlay);
            }
        }
        

        /// <summary>
        /// Throws KeyNotFoundException when no texture has been stored for the type.
        /// </summary>
        private Texture GetTexture(Common.Resources.ResourceManager.Type type)
        {
            return textures[type];
        }


        /// <summary>
        /// Measures the diagonal of a texture-sized pixel square in map units and uses that length
        /// for both axes, so a 32-pixel texture reports the map length of 32√2 pixels.
        /// </summary>
        public Double2 SpotSizeInMapSpace(Common.Resources.ResourceManager.Type type)
        {
            var spotSize = ResourceManager.GetTextureSize(type);
            var textSize = PixelToMapSpace(new Point(spotSize, spotSize)) - PixelToMapSpace(new Point(0, 0));
            var scale = textSize.Length();
            return new Double2(scale, scale);
        }

        #endregion
        #region Room Drawing

        /// <summary>
        /// Adds each room's polygon directly as an overlay; null removes the previous rooms and
        /// adds nothing.
        /// </summary>
        private void SetRooms(List<RoomDrawingPolygon> mapRooms)
        {
            lock (rendererView)
            {
                if (rooms != null)
                {
                    RemoveOverlayElement(rooms);
                }
                rooms = mapRooms?.Select(r => r.Polygon).ToList<OverlayElementBase>();
                if (rooms == null)
                {
                    return;
                }

                AddOverlayElement(rooms);
                RequestRefresh();
            }
        }

        #endregion

        #region Zone Drawing

        /// <summary>
        /// Besides replacing the zone overlays, this flags MaskZones to run on the next frame; null
        /// clears the zones and sets no flag.
        /// </summary>
        private void SetZones(List<ZoneDrawingPolygon> mapZones)
        {
            lock (rendererView)
            {
                if (zones != null)
                {
                    RemoveOverlayElement(zones);
                }
                zones = mapZones?.Select(z => z.Polygon).ToList<OverlayElementBase>();
                
                if (zones == null)
                {
                    return;
                }

                ZonesUpdated = true;
                AddOverlayElement(zones);
                RequestRefresh();
            }
        }

        /// <summary>
        /// Returns every zone that shares a name with any zone containing the point, with no
        /// duplicates and the smallest bounding-box area first; null when no zones are set.
        /// </summary>
        public List<ZoneDrawingPolygon> GetZones(Double2 mapPosition)
        {
            if (Zones == null || !Zones.Any())
            {
                return null;
            }

            var pixelScale = PixelScale();
            var touchedZones = Zones.Where(zone => zone.Polygon.ContainsPoint(mapPosition, pixelScale));
            var result = new List<ZoneDrawingPolygon>();
            foreach (var touchedZone in touchedZones)
            {
                foreach (var zone in Zones)
                {
                    if (zone.ZoneName == touchedZone.ZoneName && !result.Contains(zone))
                    {
                        result.Add(zone);    
                    }
                }
            }

            return result.OrderBy(r => r.Polygon.MapSpaceBoundingBox.Size.X * r.Polygon.MapSpaceBoundingBox.Size.Y).ToList();
        }

        /// <summary>
        /// Turns the zone polygons into stencil shapes: hidden from normal drawing, without stroke
        /// and with a fixed color. The polygons themselves are changed, not copies.
        /// </summary>
        private List<PolygonOverlayElement> CreateStencilMaskZones()
        {
            var result = new List<PolygonOverlayElement>();

            foreach (var zoneDrawingPolygon in Zones ?? new List<ZoneDrawingPolygon>())
            {
                zoneDrawingPolygon.Polygon.Visible = false;
                zoneDrawingPolygon.Polygon.StrokeColor = null;
                zoneDrawingPolygon.Polygon.Color = 0x657985;
                result.Add(zoneDrawingPolygon.Polygon);
            }

            return result;
        }
        
        /// <summary>
        /// Limits the selection to the zone IDs, hides the zone polygons, centers and zooms the
        /// view on the union of their bounding boxes, and under OpenGL installs them as the
        /// stencil.
        /// </summary>
        private void MaskZones()
        {
            Selection.LimitZoneIDs = new List<int>();
            var polygons = new List<PolygonOverlayElement>();

            var bestBoundingBox = new AABS();
            foreach (var zoneDrawingPolygon in Zones ?? new List<ZoneDrawingPolygon>())
            {
                Selection.LimitZoneIDs.Add(zoneDrawingPolygon.Zone.ID);
                zoneDrawingPolygon.Polygon.Visible = false;
                polygons.Add(zoneDrawingPolygon.Polygon);
                bestBoundingBox.Update(zoneDrawingPolygon.Polygon.MapSpaceBoundingBox);
            }

            if (polygons.Any())
            {
                Center = bestBoundingBox.Center;
                ZoomLevel = GetFittingZoomLevelForBoundingBox(bestBoundingBox);
            }

            if (!UseVulkan)
            {
                OpenGlRenderer.SetStencilHandler(polygons);
            }
        }

        #endregion

        #region Drawing Markup Drawing

        /// <summary>
        /// Each markup's Coordinates is a flat x,y list, so [1,2,3,4] becomes (1,2) and (3,4); a
        /// markup with any NaN or infinite coordinate is skipped, and each shape type appends its
        /// elements to drawingMarkups.
        /// </summary>
        private void SetDrawingMarkups(List<APP_DrawingMarkup> markups)
        {
            if (OpenGlRenderer == null && VulkanRenderer == null)
            {
                return;
            }

            lock (rendererView)
            {
                if (drawingMarkups != null)
                {
                    RemoveOverlayElement(drawingMarkups);
                }

                drawingMarkups = new List<OverlayElementBase>();
                foreach (var markup in markups ?? new List<APP_DrawingMarkup>())
                {
                    var vertices = new List<Double2>();
                    var coordinates = markup.Coordinates;

                    var minFontSize = markup.FontSize ?? 2;
                    var lineWidth = 0.25;
                    // The font size, default 2, is converted into a length at zoom 0, which picks
                    // and sizes the text overlay shared by markups of the same color.
                    var tempPos = TileProvider.GetPixelOffset(Double2.Zero, new Double2(minFontSize, 0), 0);
                    var tempFontSize = tempPos.Length();

                    for (int i = 0; i < coordinates?.Count; i += 2)
                    {
                        vertices.Add(new Double2(coordinates[i], coordinates[i + 1]));
                    }

                    if (vertices.Any(v => !HasValue(v.X) || !HasValue(v.Y)))
                    {
                        // Skip markups with invalid values
                        continue;
                    }

                    var overlayElement = GetExistingColoredTextSignOverlayElement(markup.Color, (float)tempFontSize);

                    switch (markup.ShapeType)
                    {
                        case BuildMarkupShapeTypeEnum.Line:
                            AddDrawingMarkupLines(vertices, markup.Color, lineWidth);
                            break;
                        case BuildMarkupShapeTypeEnum.Rectangle:
                            AddDrawingMarkupLines(vertices, markup.Color, lineWidth, closePath: true);
                            break;
                        case BuildMarkupShapeTypeEnum.Pen:
                            AddDrawingMarkupLines(vertices, markup.Color, lineWidth);
                            break;
                        case BuildMarkupShapeTypeEnum.Highlight:
                            AddDrawingMarkupLines(vertices, markup.Color, 2, true);
                            break;
                        case BuildMarkupShapeTypeEnum.Arrow:
                            AddDrawingMarkupArrow(vertices[0], vertices[1], markup.Color, lineWidth, markup.ArrowHeadLength ?? 2);
                            break;
                        case BuildMarkupShapeTypeEnum.Circle:

                            AddDrawingMarkupEllipse(vertices[0], vertices[1], vertices[2], vertices[3]);
                            break;
                        case BuildMarkupShapeTypeEnum.Cloud:
                            // The cloud's arc radius is the map length of 20 pixels at the
                            // provider's maximum zoom.
                            tempPos = TileProvider.PixelOffsetMapSpace(Double2.Zero, new Double2(20, 0), (int)TileProvider.MaxZoomLevel);
                            double arcRadius = tempPos.Length();
                            var cloudVertices = PolygonToCloud(vertices, arcRadius);

                            AddDrawingMarkupLines(cloudVertices, markup.Color, lineWidth);
                            break;
                        case BuildMarkupShapeTypeEnum.Text:
                            AddDrawingMarkupText(markup.Label, vertices[0], overlayElement);
                            break;
                        case BuildMarkupShapeTypeEnum.LineMeasurement:
                            // Line measurements without an offset vector draw nothing for their
                            // shape.
                            if (!markup.MeasurementOffsetVecX.HasValue || !markup.MeasurementOffsetVecY.HasValue)
                                break;
                            AddDrawingMarkupLineMeasurement(vertices, markup, markup.Color, lineWidth);
                            break;
                    }

                    // A label with a U position gets a leader line from its attachment point, or
                    // the last vertex, to the label start, plus a vertical tick through the start.
                    if (!string.IsNullOrWhiteSpace(markup.Label) && markup.LabelPositionU.HasValue)
                    {
                        var start = new Double2(markup.LabelPositionU.Value, markup.LabelPositionV.GetValueOrDefault());
                        var end = markup.LabelAttachmentPositionU != null ? new Double2(markup.LabelAttachmentPositionU.Value, markup.LabelAttachmentPositionV.GetValueOrDefault()) : vertices.Last();

                        // Half the label's height in lines; for "A\nB" at font size 2 the tick
                        // extends 2 units each way.
                        var offset = new Double2(0, minFontSize * (markup.Label.Count(s => s == '\n') + 1) * 0.5);
                        var scale = minFontSize * 0.5;
                        // When the attachment point lies to the right, the text is moved left by
                        // an amount that grows with its measured width, so it ends near the start.
                        if (start.X < end.X)
                        {
                            var textSize = overlayElement.GetTextSize(markup.Label);
                            tempPos = TileProvider.PixelOffsetMapSpace(Double2.Zero, new Double2(textSize.X, 0), 0);
                            var tempTextWidth = tempPos.Length();
                            var mult = 0.026 * tempFontSize + 0.008;
                            scale += tempTextWidth * mult;
                            scale *= -1;
                        }
                        var textPos = new Double2(start.X + scale, start.Y + offset.Y + minFontSize * 0.3); 
                        AddDrawingMarkupLines(new List<Double2> { end, start }, markup.Color, lineWidth);
                        AddDrawingMarkupLines(new List<Double2> { start + offset, start - offset }, markup.Color, lineWidth);
                        AddDrawingMarkupText(markup.Label, textPos, overlayElement);
                    }
                }

                AddOverlayElement(drawingMarkups);
                RequestRefresh();
            }
        }

        /// <summary>
        /// Returns steps points spaced evenly from angleFrom to angleTo with both ends included;
        /// three steps from 0 to π give angles 0, π/2 and π.
        /// </summary>
        private Double2[] Arc(Double2 center, double radius, double angleFrom, double angleTo, uint steps)
        {
            var result = new Double2[steps];
            double angle_delta = (angleTo - angleFrom) / (steps - 1);
            for(int i = 0; i < steps; i++)
            {
                var angle = angleFrom + angle_delta * i;
                result[i] = center + new Double2(Math.Cos(angle) * radius, Math.Sin(angle) * radius);
            }
            return result;
        }

        /// <summary>
        /// Approximates one polygon side with scalloped arcs of radius arcRadius: a larger arc at
        /// from continuing from the previous side, then n-2 smaller arcs at evenly spaced centers
        /// along the side.
        /// </summary>
        private void GenerateCloudSide(double arcRadius, Double2 prev, Double2 from, Double2 to, List<Double2> verts)
        {
            double side_length = (from - to).Length();

            // We want n circles, with the side being tangent with n-2 of the circles. So n-2 diameters + 1 radius
            // == side_length
            // So (length / radius - 1) / 2 == n

            var x = side_length / (2.0 * arcRadius) + 1;
            // For a side of length 10 and radius 2, x is 3.5, so n is 4, a is 0.125, alpha is
            // about 0.505 radians and the arc centers are 10/3 apart.
            var n = (int)Math.Ceiling(x);

            var a = (n - x) / n; // The two points are tangent on tangent_diff 0 .. 1

            var alpha = Math.Acos(1 - a);

            var secondSpacing = side_length / (n - 1);

            const int segments1 = 20;
            const int segments2 = 10;

            var fromPrev = from - prev;
            // The start angle points from from back toward prev, where the previous side's
            // scallops ended.
            var angleStart = Math.Atan2(fromPrev.Y, fromPrev.X) - Math.PI;

            var toThis2 = to - from;
            toThis2.Normalize();
            var angleEnd = Math.Atan2(toThis2.Y, toThis2.X);

           var prevAngleEnd = angleEnd - Math.PI;
            // The start angle is shifted by a full turn to lie below the end angle and within one
            // turn of it, so the arc sweeps the short way round.
            if (angleStart > angleEnd)
            {
                angleStart -= Math.PI * 2;
            }
            else if (angleStart - angleEnd + Math.PI * 2 < 0)
            {
                angleStart += Math.PI * 2;
            }

            var arc = Arc(from, arcRadius, angleStart, angleEnd - alpha, segments1);
            verts.AddRange(arc);

            for (var i = 1; i < n - 1; i++)
            {
                var a2 = from + toThis2 * secondSpacing * i;

                arc = Arc(a2, arcRadius, prevAngleEnd, angleEnd - alpha, segments2);
                verts.AddRange(arc);
            }
        }

        /// <summary>
        /// Puts the vertices in counter-clockwise order by reversing the list passed in, so the
        /// arcs bulge to the same side, then generates one scalloped side per vertex, wrapping from
        /// the last vertex back to the first.
        /// </summary>
        private List<Double2> PolygonToCloud(List<Double2> vertices, double arcRadius)
        {
            if (!Tools2D.IsCounterClockwise(vertices))
            {
                vertices.Reverse();
            }
            var arcVerts = new List<Double2>();
            for (var i = 0; i < vertices.Count; i++)
            {
                var next = (i + 1) % vertices.Count;
                var prev = (i - 1 + vertices.Count) % vertices.Count;
                GenerateCloudSide(arcRadius, vertices[prev], vertices[i], vertices[next], arcVerts);
            }
            return arcVerts;
        }

        /// <summary>
        /// The color passed to AddSign is fixed; the markup color is set on the shared overlay
        /// element as TextColor.
        /// </summary>
        private void AddDrawingMarkupText(string text, Double2 p, TextSignOverlayElement overlayElement, bool center = false, float? rotation = null)
        {
            overlayElement.AddSign(text, p, 0xFFFF1010, center, rotation);
        }

        private void AddDrawingMarkupEllipse(Double2 x1, Double2 x2, Double2 x3, Double2 x4)
        {

        }

        /// <summary>
        /// Builds a head by rotating the vector from the tip back to the tail by ±30° and scaling
        /// it to arrowHeadLength; the shaft ends at the head's centroid. With tail (0,0), tip
        /// (10,0) and length 2, the barbs are (8.27,∓1) and the shaft stops at (8.85,0).
        /// </summary>
        private void AddDrawingMarkupArrow(Double2 x1, Double2 x2, uint color, double lineWidth, double arrowHeadLength)
        {
            var vec = (x1 - x2);
            var theta = Math.PI / 6;
            var rotPos = new Double2(Math.Cos(theta) * vec.X - Math.Sin(theta) * vec.Y, Math.Sin(theta) * vec.X + Math.Cos(theta) * vec.Y);
            var rotNeg = new Double2(Math.Cos(-theta) * vec.X - Math.Sin(-theta) * vec.Y, Math.Sin(-theta) * vec.X + Math.Cos(-theta) * vec.Y);

            var tip = x2;

            var pos = x2 + Double2.Normalize(rotPos) * arrowHeadLength;
            var neg = x2 + Double2.Normalize(rotNeg) * arrowHeadLength;

            x2 = (pos + neg + x2) * (1.0 / 3.0);

            AddDrawingMarkupLines(new List<Double2> { x1, x2 }, color, lineWidth);
            
           drawingMarkups.Add(new PolygonOverlayElement(TileProvider, new List<Double2> { pos, tip, neg }, false, color | 0xFF000000, null, false, MeshUtilities.LineSmoothingLevel.Soft));
        }

        private TextSignOverlayElement GetExistingColoredTextSignOverlayElement(uint color, float textSize)
        {
            // Reuses an existing text element with the same opaque color and a size within 1%, so
            // 10 matches 9.95, keeping one element per color and size.
            var overlayElement = (TextSignOverlayElement)drawingMarkups.Find(oeb => oeb is TextSignOverlayElement toe && toe.TextColor == (color | 0xFF000000) && Math.Abs(toe.TextSize - textSize) < textSize * 0.01f);
            if (overlayElement == null)
            {
                overlayElement = new TextSignOverlayElement(TileProvider, font)
                {
                    DrawingMode = TextDrawingMode.Line,
                    ScaleWithZoom = true,
                    TextSize = textSize,
                    TextColor = color | 0xFF000000,
                };
                drawingMarkups.Add(overlayElement);
            }

            return overlayElement;
        }

        /// <summary>
        /// Stroke width is in map units, so lines scale with zoom; transparent gives a 0x4C top
        /// byte, as used for highlights, and closePath joins the last vertex to the first.
        /// </summary>
        private void AddDrawingMarkupLines(List<Double2> vertices, uint color, double strokeWidth, bool transparent = false, bool closePath = false)
        {
            drawingMarkups.Add(new PolygonOverlayElement(TileProvider, vertices, false, null, color | (transparent ? 0x4C000000 : 0xFF000000),closePath, MeshUtilities.LineSmoothingLevel.Soft) { StrokeWidth = strokeWidth, HasZoomIndependentStrokeWidth = false });
        }

        private void AddDrawingMarkupLineMeasurement(List<Double2> vertices, APP_DrawingMarkup markup, uint color, double markupLineWidth)
        {
            // x3           x2
            // ^ .                - pos vec x3 -
            // |    .             width line
            // |      .           - neg vec x4 
            // |        .         x1(Start) and x2(End) stores the fixed 
            // |          .       length in model space of the width
            // |            .     line. x3 and x4 are obtained by adding 
            // |              .   the offset, meaning that the heightlines
            // |                . are orthogonal.                           
            // x4 --------------x1
            //                  |
            //                  | length line
            //                  | 
            // x1           x2  v

            var overlayElement = GetExistingColoredTextSignOverlayElement(color, 4);

            // The first two vertices are the measured endpoints; the offset vector moves them out
            // to x3 and x4, and the path x3, x1, x2, x4 draws both extension lines and the
            // dimension line.
            var x1 = vertices[0];
            var x2 = vertices[1];

            var offsetVec = new Double2((double)markup.MeasurementOffsetVecX, (double)markup.MeasurementOffsetVecY);

            var x3 = x1 + offsetVec;
            var x4 = x2 + offsetVec;

            var mainMarkupLines = new List<Double2> { x3, x1, x2, x4 };

            AddDrawingMarkupLines(mainMarkupLines, color, markupLineWidth);

            // Draw the width lines ex negVec
            //            ______posVec
            //           /
            //          /   widthVec
            //                      /  
            //      new x2----x2--/----x1--  new x1 = x1 - posVec
            //                   /
            //                  /      
            //          _______/posVec    
            var arrowHeadLength = markup.ArrowHeadLength ?? 2;

            var offsetNormalized = offsetVec;
            offsetNormalized.Normalize();

            var baseVec = x2 - x1;
            baseVec.Normalize();

            var widthVecMulLength = baseVec * arrowHeadLength;
            var posVecMulLength = offsetNormalized * arrowHeadLength;

            // Short ticks extend the dimension line past both ends along its direction, and others
            // extend the extension lines past it, each arrowHeadLength long.
            var line1Vertices = new List<Double2> { x1, x1 - widthVecMulLength };
            var line2Vertices = new List<Double2> { x2, x2 + widthVecMulLength };
            AddDrawingMarkupLines(line1Vertices, color, markupLineWidth);
            AddDrawingMarkupLines(line2Vertices, color, markupLineWidth);

            var line3Vertices = new List<Double2> { x1, x1 - posVecMulLength };
            var line4Vertices = new List<Double2> { x2, x2 - posVecMulLength };
            AddDrawingMarkupLines(line3Vertices, color, markupLineWidth);
            AddDrawingMarkupLines(line4Vertices, color, markupLineWidth);

            // Make markup arched ends
            var arrowHeadOffset = new Double2(0, arrowHeadLength * 0.5);

            var perpandicularDir = arrowHeadOffset;
            // The vector (0, L/2) is rotated by the base angle minus a quarter turn of π, which
            // makes it 45° from the base line, so each end gets a slash L long, drawn 1.5 times
            // thicker.
            perpandicularDir.Rotate(baseVec.Angle() - Math.PI * 0.25);
            var arch1Vertices = new List<Double2>() { x1 - perpandicularDir, x1 + perpandicularDir};
            var arch2Vertices = new List<Double2>() { x2 - perpandicularDir, x2 + perpandicularDir};
            AddDrawingMarkupLines(arch1Vertices, color, markupLineWidth * 1.5);
            AddDrawingMarkupLines(arch2Vertices, color, markupLineWidth * 1.5);

            // Draw text
            var center = (x1 + x2) * 0.5;
            // The drawing scale converts the map distance to a real distance and defaults to 1
            // without a drawing; the label sits 7 pixels, at the current whole zoom level, against
            // the offset direction.
            var distanceBetween = (Selection.BimDrawing?.Scale ?? 1) * x1.Dist(x2);
            var distanceString = DistanceToString(distanceBetween);

            var pixelCenterPos = TileProvider.PixelOffsetMapSpace(Double2.Zero, new Double2(7, 0), (int)ZoomLevel);
            var pixelHeight = pixelCenterPos.X;
            var textCenter = center - offsetNormalized * pixelHeight;

            // Draw text rotation indicator
            var angle = Math.Acos(baseVec.X);
            // Angles past 90° are mirrored and pivot on x2, so the text never reads upside down;
            // the base vector is flipped to match.
            if (angle > Math.PI / 2)
            {
                center = x2;
                angle = Math.PI - angle;
                baseVec *= -1;
            }
            else
            {
                center = x1;
            }

            // We have to do this if we want to keep the arc clockwise
            if (baseVec.Y < 0)
                angle = 2*Math.PI - angle;

            AddDrawingMarkupText(distanceString, textCenter, overlayElement, center: true, (float)angle);

            int dashLineCount = 0;
            // Below about one degree the dimension is treated as horizontal and no angle indicator
            // is drawn.
            if (Math.Abs(angle) < Math.PI / 181)
            {
                return;
            }
            var radius = 0.67 * (x2 - x1).Length();

            var tempPos = new Double2(1, 0);
            // Angles above π become negative; for example 7π/4 becomes -π/4, and the sign chooses
            // the arc direction.
            var tempAngle = angle < Math.PI ? angle : angle - Math.PI * 2.0;

            var dirNeg = tempAngle < 0;
            // Angles under 5° are measured from the opposite horizontal instead: 3° becomes about
            // 177°, with the reference line and arc direction reversed.
            if (Math.Abs(tempAngle) < 5.0f * (Math.PI / 180f)
            )
            {
                tempAngle = tempAngle > 0 ? Math.PI - tempAngle : -Math.PI - tempAngle;
                tempPos = -tempPos;
                dirNeg = !dirNeg;
            }
          
            var dashedLineVertices = new List<Double2> { center, center + new Double2(radius, 0) * tempPos };

            var pixelScale = TileProvider.PixelSizeLevel0 / Math.Pow(2, ZoomLevel);
            // The dash count grows with the radius relative to the shorter view side and is
            // clamped to 10 through 30.
            var radiusInPixels = radius * 20 / (pixelScale * Math.Min(Width, Height));

            dashLineCount = (int)Math.Min(Math.Max(radiusInPixels, 10),30);
            if (UseVulkan)
            {
                AddDrawingMarkupLines(MeshUtilities.CreateDashedLine(dashedLineVertices, dashLineCount), color, markupLineWidth);
                AddDrawingMarkupLines(MeshUtilities.CreateCircularDashedLine(dashedLineVertices, dashLineCount, tempAngle, dirNeg), color, markupLineWidth);
            }
            else
            {
                AddDashedDrawingMarkupLine(dashedLineVertices, color, markupLineWidth, dashLineCount);
                AddDashedDrawingMarkupArc(dashedLineVertices, color, markupLineWidth, dashLineCount, tempAngle, dirNeg);
            }

            // The degree label sits halfway along the arc and is rotated by half the angle.
            var center2 = center + new Double2(Math.Cos(tempAngle * 0.5), Math.Sin(tempAngle * 0.5)) * radius;

            AddDrawingMarkupText((Math.Abs(tempAngle) * 180 / Math.PI).ToString("0.00") + "°", center2, overlayElement, true, (float)tempAngle * 0.5f);
        }

        /// <summary>
        /// Splits the line into dashLineCount steps and draws a half-step dash at each whole step
        /// from 0 to dashLineCount+1, giving dashLineCount+2 dashes; with 10 the last one starts 11
        /// steps out.
        /// </summary>
        private void AddDashedDrawingMarkupLine(List<Double2> vertices, uint color, double strokeWidth, int dashLineCount)
        {
            double lineLength = (vertices[1] - vertices[0]).Length() / dashLineCount;
            Double2 lineDir = (vertices[1] - vertices[0]) / (lineLength * dashLineCount);
            for (int i = 0; i < dashLineCount * 2 + 4; i += 2)
            {
                var lineVertices = new List<Double2> { vertices[0] + lineDir * lineLength * i * 0.5, vertices[0] + lineDir * lineLength * (i + 1) * 0.5 };
                AddDrawingMarkupLines(lineVertices, color, strokeWidth);
            }
        }

        /// <summary>
        /// Scales the count by the angle and draws every other slice of the sweep; with π/2 and 20
        /// the count becomes 31, the step is (π/2)/63 and 32 dashes are drawn.
        /// </summary>
        private void AddDashedDrawingMarkupArc(List<Double2> vertices, uint color, double strokeWidth, int dashLineCount, double angle, bool clockWiseRotation)
        {
            double radius = (vertices[0] - vertices[1]).Length();
            dashLineCount = (int)(Math.Abs(angle) * dashLineCount);
            var angleDir = (clockWiseRotation ? -1.0 : 1.0) * Math.Abs(angle) / (2.0 * dashLineCount + 1);
            // The start is π or 2π depending on the angle's sign and rotation direction, so the
            // arc leaves along the horizontal reference line.
            var startAngle = angle > 0 ? (clockWiseRotation ? Math.PI : 2.0 * Math.PI) : (clockWiseRotation ? 2.0 * Math.PI : 1.0 * Math.PI);
            for (int i = 0; i < dashLineCount * 2 + 1; i += 2)
            {
                var lineVertices = new List<Double2> { vertices[0] + new Double2(radius * Math.Cos(startAngle + angleDir * i), radius * Math.Sin(startAngle + angleDir * i)), 
                                                       vertices[0] + new Double2(radius * Math.Cos(startAngle + angleDir * (i+1)), radius * Math.Sin(startAngle + angleDir * (i+1)))
                };
                AddDrawingMarkupLines(lineVertices, color, strokeWidth);
            }
        }

        private void AddDrawingMarkupLinesDebug(List<Double2> vertices, uint color = 0xA6DD, int strokeWidth = 3)
        {
            drawingMarkups.Add(new PolygonOverlayElement(TileProvider, vertices, false, null, color | 0xAA000000, false, MeshUtilities.LineSmoothingLevel.Soft) { StrokeWidth = strokeWidth });
        }

        /// <summary>
        /// Returns true only for finite numbers, excluding NaN and both infinities.
        /// </summary>
        public bool HasValue(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        #endregion

        #region Drawing Link Drawing

        /// <summary>
        /// Recreated on every frame with links, using the current zoom; links without a size, or
        /// seen below 80% of the maximum zoom, appear as filled circles and the rest as filled
        /// rectangles.
        /// </summary>
        private void SetDrawingLinks(List<APP_DrawingLink> links)
        {
            if (OpenGlRenderer == null && VulkanRenderer == null)
            {
                return;
            }

            lock (rendererView)
            {
                var color = (uint)0x5200A6DE;

                if (drawingLinks != null)
                {
                    RemoveOverlayElement(drawingLinks);
                }

                drawingLinks = new List<OverlayElementBase>();
                foreach (var link in links ?? new List<APP_DrawingLink>())
                {
                    if (link.W == 0 || link.H == 0 || ZoomLevel < TileProvider.MaxZoomLevel - (0.2 * TileProvider.MaxZoomLevel))
                    {
                        // The circle's size shrinks with zoom but is capped by a fixed radius that
                        // depends only on the provider's maximum zoom.
                        double radius = 30 * (TileProvider.PixelSizeLevel0 / Math.Pow(2, TileProvider.MaxZoomLevel - 1));
                        double diameter = Math.Min(13.5 * TileProvider.PixelSizeLevel0 / Math.Pow(2, ZoomLevel - 1), radius);

                        const int triangleCountPerCircle = 24;
                        var points = new Double2[triangleCountPerCircle * 3];
                        var angle = 2 * Math.PI / triangleCountPerCircle;

                        var a = new Double2(-1, 0);
                        var c = new Double2(link.U, link.V);

                        // Builds a 24-triangle fan of 15° slices around the link center, with its
                        // points at distance diameter; each slice starts where the previous one
                        // ended, beginning at (-1,0).
                        for (var i = 0; i < triangleCountPerCircle; i++)
                        {
                            var angle2 = (i + 1) * angle;
                            var b = new Double2(-Math.Cos(angle2), Math.Sin(angle2));
                            points[i * 3] = c;
                            points[i * 3 + 1] = a * diameter + c;
                            points[i * 3 + 2] = b * diameter + c;
                            a = b;
                        }

                        drawingLinks.Add(new PolygonOverlayElement(TileProvider, points.ToList(), false, color, null, false, MeshUtilities.LineSmoothingLevel.Soft));
                    }
                    else
                    {
                        var x = link.U;
                        var y = link.V;
                        var w = 0.5f * link.W;
                        var h = 0.5f * link.H;

                        var p1 = new Double2(x - w, y - h);
                        var p2 = new Double2(x - w, y + h);
                        var p3 = new Double2(x + w, y + h);
                        var p4 = new Double2(x + w, y - h);
                        // Two triangles, p1-p2-p3 and p3-p4-p1, fill a rectangle of size W by H
                        // centered on U,V.
                        drawingLinks.Add(new PolygonOverlayElement(TileProvider, new List<Double2>() { p1, p2, p3, p3, p4, p1 }, false, color, null, false, MeshUtilities.LineSmoothingLevel.Soft));
                    }
                }

                AddOverlayElement(drawingLinks);
            }
        }

        #endregion

        #region Viewport
        private void SetViewport(Double2 min, Double2 max)
        {
            if (OpenGlRenderer == null && VulkanRenderer == null)
            {
                return;
            }

            lock (rendererView)
            {
                if (viewport != null)
                {
                    RemoveOverlayElement(viewport);
                }

                // The four corners run min, top-left, max, bottom-right, and the outline is closed
                // so the fourth side is drawn too.
                var vertices = new List<Double2> { min, new Double2(min.X, max.Y), max, new Double2(max.X, min.Y) };
                viewport = new PolygonOverlayElement(TileProvider, vertices, false, null, 0xAA00A6DD, true, MeshUtilities.LineSmoothingLevel.None) { StrokeWidth = 2 };

                AddOverlayElement(viewport);
                RequestRefresh();
            }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Both conversions delegate to the tile renderer, so they need it to be initialized.
        /// </summary>
        public Double2 MapToCanvasSpace(Double2 p)
        {
            return tileRender.MapToCanvasSpace(p);
        }

        public Double2 CanvasToMapSpace(Double2 p)
        {
            return tileRender.CanvasToMapSpace(p);
        }

        #endregion
    }
}
