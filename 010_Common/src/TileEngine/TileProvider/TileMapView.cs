using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BimServer.Rendering.DC2;
using Common.BitmapFont;
using Common.DependencyServices;
using Common.Overlay;
using RalsaRo.Geometry2D;
using TileEngine.Core;
using Xamarin.Forms;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// A view that shows a tile map with overlays and lets the user pan and pinch it. The
    /// gestures come from rendererView; the tiles and overlays are drawn by the platform renderer
    /// (OpenGL or Vulkan), which calls back into OnPreRender, OnDisplay and OnPostRender. The
    /// platform's OpenGL renderer (IOpenGlRenderer) makes rendererView; each frame fetches the
    /// visible tiles the tile cache doesn't hold yet, and a tile that arrives asks for a new frame.
    /// </summary>
    public class TileMapView : ContentView, IDisposable, IApplicationRendererInterface
    {
        public const double DefaultMagnifierZoomFactor = 2;

        /// <summary>
        /// Device pixels per layout unit when no renderer is attached.
        /// </summary>
        public static double DefaultPixelScale { get; set; } = 1;

        protected readonly MR.Gestures.ContentView rendererView;
        protected TileRender tileRender;
        protected TextRenderer font = new TextRenderer("default");
        protected readonly TileMapTouchHandler touchHandler;

        TileProviderBase _tileProvider;
        double _lastDisplayedZoom = double.NaN;
        readonly HashSet<string> _requestedTiles = new HashSet<string>();

        public event EventHandler TileRenderInitialized;
        public event EventHandler ScreenDimensionsChanged;
        public event EventHandler RenderLoopResume;
        public event EventHandler Animated;
        public event EventHandler<MR.Gestures.TapEventArgs> Tapped;
        public event EventHandler OtherThanTappedDetected;

        public TileMapView(bool shouldMaskZones = false)
        {
            ShouldMaskZones = shouldMaskZones;
            var renderer = DependencyService.Get<IOpenGlRenderer>(DependencyFetchTarget.NewInstance);
            OpenGlRenderer = renderer;
            rendererView = renderer?.Init(rect => OnDisplay(renderer, rect), false, OnPostRender) ?? new MR.Gestures.ContentView();
            Content = rendererView;
            touchHandler = new TileMapTouchHandler(this, rendererView);
            rendererView.Tapped += (s, e) => Tapped?.Invoke(this, e);
            rendererView.Panning += (s, e) => OtherThanTappedDetected?.Invoke(this, EventArgs.Empty);
            rendererView.Pinching += (s, e) => OtherThanTappedDetected?.Invoke(this, EventArgs.Empty);
            SizeChanged += (s, e) =>
            {
                UpdateCanvasSize();
                ScreenDimensionsChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public bool ShouldMaskZones { get; }

        public IVulkanRenderer VulkanRenderer { get; set; }

        public IOpenGlRenderer OpenGlRenderer { get; set; }

        public bool UseVulkan => VulkanRenderer != null;

        public bool UsingVulkanRendering => UseVulkan;

        /// <summary>
        /// Set once the drawing's vector (DC2) data has been found next to its tiles.
        /// </summary>
        public bool UseDc2Rendering { get; private set; }

        public string Dc2CachePath { get; private set; }

        /// <summary>
        /// Renders at the full hardware resolution instead of the view's (for measuring).
        /// </summary>
        public bool FullHardwarePixelResolution { get; set; }

        public bool RetakeScreenshot { get; set; }

        public double MagnifierZoomFactor { get; set; } = DefaultMagnifierZoomFactor;

        public bool RendererVisible { get; private set; } = true;

        public bool RenderingPaused { get; private set; }

        /// <summary>
        /// The position of the dropped pin, if any.
        /// </summary>
        public Double2? Pin { get; set; }

        /// <summary>
        /// The selected map position, if any.
        /// </summary>
        public Double2? MapPosition { get; set; }

        public TileProviderBase TileProvider
        {
            get => _tileProvider;
            set
            {
                _tileProvider = value;
                if (value == null)
                {
                    return;
                }
                var center = tileRender?.Center ?? (value.Min + value.Max) * 0.5;
                var zoom = tileRender?.ZoomLevel ?? value.MinZoomLevel;
                tileRender = new TileRender(value) { Center = center, ZoomLevel = zoom };
                UpdateCanvasSize();
                TileRenderInitialized?.Invoke(this, EventArgs.Empty);
                RequestRefresh();
            }
        }

        public Double2 Center
        {
            get => tileRender?.Center ?? Double2.Zero;
            set
            {
                if (tileRender != null)
                {
                    tileRender.Center = value;
                    RequestRefresh();
                }
            }
        }

        /// <summary>
        /// The zoom level, kept within the provider's levels (up to two levels past the deepest).
        /// </summary>
        public double ZoomLevel
        {
            get => tileRender?.ZoomLevel ?? 0;
            set
            {
                if (tileRender != null)
                {
                    tileRender.ZoomLevel = ClampZoom(value);
                    RequestRefresh();
                }
            }
        }

        /// <summary>
        /// Whether the zoom changed since the last frame was displayed.
        /// </summary>
        public bool HasChangedZoom => tileRender != null && tileRender.ZoomLevel != _lastDisplayedZoom;

        /// <summary>
        /// The map-space size of the visible area.
        /// </summary>
        public Double2 ViewportSize => tileRender?.MapSpaceBBox.Size ?? Double2.Zero;

        double ClampZoom(double zoom)
        {
            if (TileProvider == null)
            {
                return zoom;
            }
            return Math.Max(TileProvider.MinZoomLevel, Math.Min(TileProvider.MaxZoomLevel + 2, zoom));
        }

        void UpdateCanvasSize()
        {
            if (tileRender != null && Width > 0 && Height > 0)
            {
                tileRender.Width = (int)Math.Round(Width * PixelScale());
                tileRender.Height = (int)Math.Round(Height * PixelScale());
            }
        }

        /// <summary>
        /// Device pixels per layout unit.
        /// </summary>
        public double PixelScale()
        {
            if (VulkanRenderer != null)
            {
                return VulkanRenderer.PhysicalPixelScale();
            }
            if (OpenGlRenderer != null)
            {
                return OpenGlRenderer.PhysicalPixelScale();
            }
            return DefaultPixelScale;
        }

        public Double2 PixelToMapSpace(Point p)
        {
            var scale = PixelScale();
            return tileRender?.CanvasToMapSpace(new Double2(p.X * scale, p.Y * scale)) ?? new Double2(p.X, p.Y);
        }

        public Double2 MapToPixelSpace(Double2 p)
        {
            var scale = PixelScale();
            var canvas = tileRender?.MapToCanvasSpace(p) ?? p;
            return new Double2(canvas.X / scale, canvas.Y / scale);
        }

        /// <summary>
        /// A point given relative to a parent of this view, relative to this view.
        /// </summary>
        public Point GetTapPositionOnSender(Point pointInSender)
        {
            var offset = new Point(0, 0);
            Element element = this;
            while (element is VisualElement visual && element.Parent is VisualElement)
            {
                offset = new Point(offset.X + visual.X, offset.Y + visual.Y);
                element = element.Parent;
            }
            return new Point(pointInSender.X - offset.X, pointInSender.Y - offset.Y);
        }

        /// <summary>
        /// The deepest zoom level at which the whole box is visible.
        /// </summary>
        public double GetFittingZoomLevelForBoundingBox(AABS box)
        {
            if (TileProvider == null || box == null || box.IsEmpty)
            {
                return ZoomLevel;
            }
            double widthPx = Math.Max(1, Width * PixelScale());
            double heightPx = Math.Max(1, Height * PixelScale());
            var size = box.Size;
            double neededPixelSize = Math.Max(size.X / widthPx, size.Y / heightPx);
            if (neededPixelSize <= 0)
            {
                return ClampZoom(TileProvider.MaxZoomLevel);
            }
            return ClampZoom(Math.Log(TileProvider.PixelSizeLevel0 / neededPixelSize, 2));
        }

        /// <summary>
        /// Moves the view to a position; animated, it glides there over length milliseconds.
        /// </summary>
        public void AnimateTo(Common.MapPosition target, bool animated = true, uint length = 250)
        {
            if (target == null || tileRender == null)
            {
                return;
            }
            if (!animated || length == 0)
            {
                Center = target.Center;
                ZoomLevel = target.ZoomLevel;
                Animated?.Invoke(this, EventArgs.Empty);
                return;
            }

            var startCenter = Center;
            var startZoom = ZoomLevel;
            new Animation(t =>
            {
                Center = startCenter + (target.Center - startCenter) * t;
                ZoomLevel = startZoom + (target.ZoomLevel - startZoom) * t;
                Animated?.Invoke(this, EventArgs.Empty);
            }).Commit(this, "TileMapViewAnimateTo", 16, length, Easing.CubicOut);
        }

        public void RequestRefresh()
        {
            if (RenderingPaused)
            {
                return;
            }
            VulkanRenderer?.RequestRefresh();
            OpenGlRenderer?.RequestRefresh();
        }

        public void AddOverlayElement(OverlayElementBase element)
        {
            tileRender?.AddOverlayElement(element);
        }

        public void AddOverlayElement(List<OverlayElementBase> elements)
        {
            tileRender?.AddOverlayElement(elements);
        }

        public void RemoveOverlayElement(OverlayElementBase element)
        {
            tileRender?.RemoveOverlayElement(element);
        }

        public void RemoveOverlayElement(List<OverlayElementBase> elements)
        {
            tileRender?.RemoveOverlayElements(elements);
        }

        /// <summary>
        /// Uses the drawing's vector data when it lies next to the tiles at cachePath.
        /// </summary>
        public void SetupDc2(string cachePath)
        {
            Dc2CachePath = cachePath;
            UseDc2Rendering = !string.IsNullOrEmpty(cachePath) && System.IO.File.Exists(cachePath + ".xml");
            RequestRefresh();
        }

        public void SetRendererVisibility(bool visible)
        {
            RendererVisible = visible;
            rendererView.IsVisible = visible;
            if (visible)
            {
                RequestRefresh();
            }
        }

        public void PauseVulkanRendering()
        {
            RenderingPaused = true;
            VulkanRenderer?.PauseRenderLoop();
        }

        public void ResumeVulkanRendering()
        {
            RenderingPaused = false;
            VulkanRenderer?.ResumeRenderLoop();
            RenderLoopResume?.Invoke(this, EventArgs.Empty);
            RequestRefresh();
        }

        /// <summary>
        /// Called by the Vulkan renderer before a frame is recorded.
        /// </summary>
        public virtual void OnPreRender(IVulkanRenderer renderer, object commandBuffer, Rectangle rect)
        {
        }

        /// <summary>
        /// Called by the Vulkan renderer to record the frame's passes: the overlays over the tiles.
        /// </summary>
        public virtual void RecordRenderGraph(IRenderGraph renderGraph, IRenderGraphBuilder2D renderGraphBuilder2D, Rectangle viewportExtent)
        {
            if (tileRender != null)
            {
                renderGraphBuilder2D?.AddOverlayElementsRenderPasses(renderGraph, tileRender.OverlayElements);
            }
        }

        protected virtual void OnDisplay(IVulkanRenderer renderer, Rectangle rect, object commandBuffer)
        {
            FrameDisplayed(rect);
        }

        void IApplicationRendererInterface.OnDisplay(Rectangle rect, object commandBuffer)
        {
            OnDisplay(VulkanRenderer, rect, commandBuffer);
        }

        protected virtual void OnDisplay(IOpenGlRenderer renderer, Rectangle rect)
        {
            FrameDisplayed(rect);
        }

        void FrameDisplayed(Rectangle rect)
        {
            if (tileRender == null)
            {
                return;
            }
            tileRender.Width = (int)rect.Width;
            tileRender.Height = (int)rect.Height;
            LoadTiles(tileRender.GetVisibleTiles());
            _lastDisplayedZoom = tileRender.ZoomLevel;
        }

        /// <summary>
        /// Fetches each tile once into the tile cache unless it is there; one that could not be
        /// fetched is asked for again by a later frame.
        /// </summary>
        void LoadTiles(List<TileKey> tiles)
        {
            foreach (var tile in tiles)
            {
                var url = TileProvider.GetTileUrl(tile.X, tile.Y, tile.Level);
                lock (_requestedTiles)
                {
                    if (!_requestedTiles.Add(url) || TileCache.Instance.Contains(url))
                    {
                        continue;
                    }
                }
                Task.Run(async () =>
                {
                    try
                    {
                        await TileCache.Instance.DownloadAndAddAsync(url);
                        RequestRefresh();
                    }
                    catch (Exception)
                    {
                        lock (_requestedTiles)
                        {
                            _requestedTiles.Remove(url);
                        }
                    }
                });
            }
        }

        public virtual void OnPostRender()
        {
        }

        public virtual void Dispose()
        {
            this.AbortAnimation("TileMapViewAnimateTo");
            touchHandler.Disabled = true;
            VulkanRenderer = null;
            OpenGlRenderer = null;
        }
    }
}
