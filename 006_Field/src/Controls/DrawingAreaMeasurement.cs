/*
 * Measures the area enclosed by points picked on a drawing and shows it on a tile map as a shaded
 * polygon and a text label. UpdateAreaPolygon normalizes the points into Vertices, computes the
 * area and adds the polygon overlay. UpdateAreaMeasurement then labels that stored area and clears
 * it, so it has to follow an area update. Repeated-vertex or self-intersecting shapes yield no
 * area and no new overlays. Dispose removes both overlays from the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.BitmapFont;
using Common.Controls;
using Common.Overlay;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Models;
using TileEngine.TileProvider;

namespace Field.Controls
{
    internal class DrawingAreaMeasurement : IDisposable
    {
        private List<Double2> Vertices;
        private readonly TileProviderBase Provider;
        private readonly TextRenderer TextRenderer;
        private readonly TileMapView TileMapView;

        /// <summary>
        /// Square of the drawing scale, because areas grow with the square of lengths; it stays 0
        /// without a scale, which selects the 3D mapping path.
        /// </summary>
        private readonly double DrawingScaleSq;
        private readonly Common.Models.Mapping2D3D Mapping;

        private PolygonOverlayElement AreaPolygonOverlay;
        private TextSignOverlayElement TextSignOverlay;

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; if (AreaPolygonOverlay != null) AreaPolygonOverlay.Visible = value; if (TextSignOverlay != null) TextSignOverlay.Visible = value; }
        }

        public enum MeasureOverlayDepths
        {
            AreaPolygon = 32767,
            AreaMeasurementText = 31767,
            MeasureSigns = 32267,
            MeasureLines = 32767
        }

        /// <summary>
        /// Result of the last area update, null when the shape cannot be measured;
        /// UpdateAreaMeasurement consumes it and resets it.
        /// </summary>
        private double? _area;
        private bool HasDrawingScale => DrawingScaleSq > 0;

        public DrawingAreaMeasurement(TileProviderBase tileProvider, TextRenderer font, TileMapView tileMapView, BimSelection selection)
        {
            Provider = tileProvider;
            TextRenderer = font;
            TileMapView = tileMapView;

            if (selection.BimDrawing.Scale.HasValue)
                DrawingScaleSq = selection.BimDrawing.Scale.Value * selection.BimDrawing.Scale.Value;
            Mapping = selection.BimDrawing.Drawing2SiteMapping;
        }

        public void Dispose()
        {
            RemovePolygonOverlay();
            RemoveTextSignOverlay();
        }

        public void UpdateArea(List<Double2> measurePoints, Double2? targetPoint)
        {
            // Copies the points so the appends and removals below leave the caller's list
            // untouched; First requires at least one point.
            Vertices = measurePoints.ToList();

            if (targetPoint != null)
            {
                var firstPoint = Vertices.First();
                if (firstPoint != targetPoint)
                {
                    Vertices.Add((Double2)targetPoint);
                }
            }

            // Drops a closing point that equals the first, so A,B,C,A becomes A,B,C and no vertex
            // is counted twice; with a target of A, the list A,B,C stays as it is because that
            // target is not appended.
            if (Vertices.First() == Vertices.Last())
            {
                Vertices.RemoveAt(Vertices.Count - 1);
            }

            _area = GetArea();
        }

        public void UpdateAreaPolygon(List<Double2> measurePoints, Double2? targetPoint)
        {
            RemovePolygonOverlay();

            UpdateArea(measurePoints, targetPoint);

            // For an unmeasurable shape no polygon is drawn, although the previous one has already
            // been removed above.
            if (_area == null) return;

            AreaPolygonOverlay = new PolygonOverlayElement(Provider, Vertices, true,
                0x328E8E93u, null, false,
                MeshUtilities.LineSmoothingLevel.Medium)
            {
                ScaleWithZoom = true,
                Depth = (float)MeasureOverlayDepths.AreaPolygon
            };

            TileMapView.AddOverlayElement(AreaPolygonOverlay);
        }

        public void UpdateAreaMeasurement()
        {
            if (_area == null) return;

            RemoveTextSignOverlay();

            TextSignOverlay = new TextSignOverlayElement(Provider, TextRenderer, 1)
            {
                TextColor = uint.MaxValue,
                Depth = (float)MeasureOverlayDepths.AreaMeasurementText
            };

            TextSignOverlay.AddSign(AreaToString(_area.Value), GetPolygonMidpoint(), 0xFF139BEFu,
                true, null, 0u);

            TileMapView.AddOverlayElement(TextSignOverlay);

            // After this, a second call without a new area update returns early and leaves the
            // current label in place.
            _area = null;
        }

        private double? GetArea()
        {
            // && binds tighter than ||, so the last test rejects the shape only when there is
            // neither a drawing scale nor a mapping.
            if (!IsValidPolygon() || PolygonIntersectsItself() || !HasDrawingScale && Mapping == null)
                return null;

            double area = 0;

            if (HasDrawingScale)
            {
                // Example: a 2 by 1 rectangle on a drawing with scale 0.5 gives 2 × 0.25 = 0.5.
                area = Math.Abs(Tools2D.Area2D(Vertices)) * DrawingScaleSq;
            }
            else
            {
                List<Double3> vertices3d = Vertices.Select(vertex => Mapping.To3D(vertex)).ToList();

                Double3 u = vertices3d[0];
                Double3 sum = Double3.Zero;
                // Fans triangles out from the first vertex; halving the length of the summed cross
                // products gives the area of a planar polygon in 3D.
                for (int i = 1; i < vertices3d.Count - 1; ++i)
                {
                    sum += Double3.Cross(u - vertices3d[i], u - vertices3d[i + 1]);
                }

                area = 0.5 * sum.Length();
            }

            return area;
        }

        private bool IsValidPolygon()
        {
            // Compares every pair of vertices, so any repeated point rejects the shape, at
            // quadratic cost in the vertex count.
            for (int i = 0; i < Vertices.Count - 1; ++i)
            {
                var currentVertex = Vertices[i];

                for (int j = i + 1; j < Vertices.Count; ++j)
                {
                    var nextVertex = Vertices[j];
                    if (currentVertex == nextVertex) return false;
                }
            }

            return true;
        }

        private bool PolygonIntersectsItself()
        {
            var lineSegments = new List<(Double2, Double2)>();

            for (int i = 0; i < Vertices.Count; i++)
            {
                var start = Vertices[i];
                // The modulo wraps the last edge back to the first vertex, which closes the
                // polygon.
                var end = Vertices[(i + 1) % Vertices.Count];
                lineSegments.Add((start, end));
            }

            const double epsilon = 2e-05;

            for (int i = 0; i < lineSegments.Count - 1; i++)
            {
                var (edgeStart, edgeEnd) = lineSegments[i];

                for (int j = i + 1; j < lineSegments.Count; j++)
                {
                    var (start, end) = lineSegments[j];

                    if (Tools2D.LineSegmentLineSegmentIntersection(edgeStart, edgeEnd, start, end, epsilon).HasValue)
                        return true;
                }
            }

            return false;
        }

        private Double2 GetPolygonMidpoint()
        {
            // Plain average of the vertices rather than the area centroid; the square
            // (0,0),(2,0),(2,2),(0,2) gives (1,1).
            return Vertices.Aggregate(Double2.Zero, (current, vertex) => current + vertex) / Vertices.Count;
        }

        public void RemovePolygonOverlay()
        {
            if (AreaPolygonOverlay != null)
                TileMapView.RemoveOverlayElement(AreaPolygonOverlay);
        }

        public void RemoveTextSignOverlay()
        {
            if (TextSignOverlay != null)
            {
                TileMapView.RemoveOverlayElement(TextSignOverlay);
            }
        }

        private string AreaToString(double area)
        {
            // Falls back to metric when the site is missing; two decimals are shown, so 1 m²
            // appears as 10.76 ft² in imperial units.
            bool metric = ProjectCache.Instance.Bim.Site?.IsMetric ?? true;

            return ((metric ? area : area * 10.76391) // m² to ft²
                   ).ToString("F2") + (metric ? " m²" : " ft²");
        }

        public void Show()
        {
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }
    }
}
