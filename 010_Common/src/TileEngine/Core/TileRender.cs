using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;
using Common.Overlay;
using RalsaRo.Geometry3D;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace TileEngine.Core
{
    /// <summary>
    /// The state of one tile map on screen: which provider, where the view is centred and at what
    /// zoom, the canvas size in pixels, and the overlay elements drawn over the tiles. Canvas space
    /// is pixels from the top left corner; map space is the provider's.
    /// </summary>
    public class TileRender
    {
        readonly List<OverlayElementBase> _overlayElements = new List<OverlayElementBase>();

        public TileRender(TileProviderBase tileProvider)
        {
            TileProvider = tileProvider;
        }

        public TileProviderBase TileProvider { get; set; }

        public Double2 Center { get; set; }

        public double ZoomLevel { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Tiles of the current view that were requested and not yet cleaned up.
        /// </summary>
        public HashSet<TileKey> LoadedTiles { get; } = new HashSet<TileKey>();

        public IReadOnlyList<OverlayElementBase> OverlayElements
        {
            get
            {
                lock (_overlayElements)
                {
                    return _overlayElements.ToList();
                }
            }
        }

        /// <summary>
        /// Map units per canvas pixel at the current zoom.
        /// </summary>
        public double PixelSize => TileProvider?.PixelSize(ZoomLevel) ?? 1;

        public Double2 MapToCanvasSpace(Double2 p)
        {
            return (p - Center) / PixelSize + new Double2(Width * 0.5, Height * 0.5);
        }

        public Double2 CanvasToMapSpace(Double2 p)
        {
            return Center + (p - new Double2(Width * 0.5, Height * 0.5)) * PixelSize;
        }

        /// <summary>
        /// The part of the map the canvas shows.
        /// </summary>
        public AABS MapSpaceBBox => new AABS(CanvasToMapSpace(Double2.Zero), CanvasToMapSpace(new Double2(Width, Height)));

        /// <summary>
        /// The tiles the current view needs.
        /// </summary>
        public List<TileKey> GetVisibleTiles()
        {
            if (TileProvider == null || Width <= 0 || Height <= 0)
            {
                return new List<TileKey>();
            }
            var box = MapSpaceBBox;
            var tiles = TileProvider.GetTilesForView(box.Min, box.Max, ZoomLevel);
            foreach (var tile in tiles)
            {
                LoadedTiles.Add(tile);
            }
            return tiles;
        }

        /// <summary>
        /// Forgets every tile outside the current view.
        /// </summary>
        public void CleanupTiles()
        {
            var visible = new HashSet<TileKey>(TileProvider == null || Width <= 0 || Height <= 0
                ? Enumerable.Empty<TileKey>()
                : TileProvider.GetTilesForView(MapSpaceBBox.Min, MapSpaceBBox.Max, ZoomLevel));
            LoadedTiles.RemoveWhere(t => !visible.Contains(t));
        }

        public void AddOverlayElement(OverlayElementBase element)
        {
            if (element == null)
            {
                return;
            }
            lock (_overlayElements)
            {
                if (!_overlayElements.Contains(element))
                {
                    _overlayElements.Add(element);
                }
            }
        }

        /// <summary>
        /// Adds the elements; with keepOrder they are kept in the given order behind elements of the
        /// same depth added later, otherwise they are sorted in by depth.
        /// </summary>
        public void AddOverlayElement(List<OverlayElementBase> elements, bool keepOrder = false)
        {
            if (elements == null)
            {
                return;
            }
            lock (_overlayElements)
            {
                foreach (var element in elements.Where(e => e != null && !_overlayElements.Contains(e)))
                {
                    _overlayElements.Add(element);
                }
                if (!keepOrder)
                {
                    SortByDepth();
                }
            }
        }

        public void RemoveOverlayElement(OverlayElementBase element)
        {
            lock (_overlayElements)
            {
                _overlayElements.Remove(element);
            }
        }

        public void RemoveOverlayElements(IEnumerable<OverlayElementBase> elements)
        {
            if (elements == null)
            {
                return;
            }
            lock (_overlayElements)
            {
                foreach (var element in elements.ToList())
                {
                    _overlayElements.Remove(element);
                }
            }
        }

        /// <summary>
        /// Draws the zones that mask the drawing (into the stencil the renderer has set up): each
        /// zone's fill as a mesh in clip space, uploaded and drawn without depth test or blending.
        /// </summary>
        public void DrawZoneMasks(object commandBuffer, double pixelScale, Action<Colored2DMeshBase[], object, bool, bool> render2DMeshes,
            List<PolygonOverlayElement> maskElements, Func<Colored2DMesh, Colored2DMeshGPU> uploadGpuMesh)
        {
            if (maskElements == null || maskElements.Count == 0 || Width <= 0 || Height <= 0)
            {
                return;
            }

            var meshes = new List<Colored2DMeshBase>();
            foreach (var element in maskElements.Where(e => e != null && e.TriangleVertices.Count > 0))
            {
                var mesh = new Colored2DMesh
                {
                    Color = element.Color ?? 0,
                    Depth = element.Depth,
                    Topology = Colored2DMeshBase.PrimitiveTopology.Triangle,
                    TriangleVertices = element.TriangleVertices.Select(v =>
                    {
                        var canvas = MapToCanvasSpace(v);
                        return new Float3((float)(canvas.X / Width * 2 - 1), (float)(1 - canvas.Y / Height * 2), 0f);
                    }).ToArray()
                };
                meshes.Add(uploadGpuMesh != null ? (Colored2DMeshBase)uploadGpuMesh(mesh) : mesh);
            }
            render2DMeshes?.Invoke(meshes.ToArray(), commandBuffer, false, false);
            foreach (var mesh in meshes)
            {
                mesh.Dispose();
            }
        }

        void SortByDepth()
        {
            var sorted = _overlayElements.Select((e, i) => (e, i)).OrderBy(x => x.e.Depth).ThenBy(x => x.i).Select(x => x.e).ToList();
            _overlayElements.Clear();
            _overlayElements.AddRange(sorted);
        }

        /// <summary>
        /// The column-major 3x3 matrix that takes an overlay element's coordinates (relative to its
        /// origin) to clip space (-1..1, Y up) for a view of the given map rectangle; width and
        /// height are the viewport in pixels.
        /// </summary>
        public static float[] ComputeOverlayElementTransform(OverlayElementBase element, AABS mapSpaceBBox, double zoomLevel, int width, int height)
        {
            var size = mapSpaceBBox.Size;
            double sx = size.X == 0 ? 0 : 2.0 / size.X;
            double sy = size.Y == 0 ? 0 : -2.0 / size.Y;
            var origin = element?.Origin ?? Double2.Zero;
            double ox = (origin.X - mapSpaceBBox.Min.X) * sx - 1;
            double oy = (origin.Y - mapSpaceBBox.Min.Y) * sy + 1;
            return new[]
            {
                (float)sx, 0f, 0f,
                0f, (float)sy, 0f,
                (float)ox, (float)oy, 1f
            };
        }
    }
}
