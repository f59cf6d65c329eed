using System;
using System.Collections.Generic;
using System.Linq;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Overlay
{
    /// <summary>
    /// A filled and/or stroked shape in map space. Its area is a list of triangles (three
    /// vertices each), drawn when it has a fill colour; the stroke is one or more vertex paths
    /// drawn as lines.
    /// </summary>
    public class PolygonOverlayElement : OverlayElementBase
    {
        /// <summary>
        /// Fill colour as 0xAARRGGBB; null for no fill.
        /// </summary>
        public uint? Color { get; set; }

        public uint? StrokeColor { get; set; }

        /// <summary>
        /// Stroke width in screen pixels.
        /// </summary>
        public double StrokeWidth { get; set; } = 1;

        /// <summary>
        /// When set, StrokeWidth stays the same in pixels at every zoom level.
        /// </summary>
        public bool HasZoomIndependentStrokeWidth { get; set; }

        public bool HasFill => Color.HasValue;

        public MeshUtilities.LineSmoothingLevel SmoothingLevel { get; }

        /// <summary>
        /// The area, three vertices a triangle.
        /// </summary>
        public List<Double2> TriangleVertices { get; }

        /// <summary>
        /// The stroke paths; a closed path ends where it starts.
        /// </summary>
        public List<List<Double2>> LinePaths { get; }

        public AABS MapSpaceBoundingBox { get; }

        /// <summary>
        /// GPU meshes the renderer builds from TriangleVertices and LinePaths.
        /// </summary>
        public object TriangleMesh { get; set; }
        public object LineMesh { get; set; }

        /// <summary>
        /// vertices is a triangle list, or with triangulate an outline to fill. The stroke follows
        /// vertices in order, back to the first one when closePath is set.
        /// </summary>
        public PolygonOverlayElement(TileProviderBase provider, List<Double2> vertices, bool triangulate, uint? fillColor = null, uint? strokeColor = null,
            bool closePath = false, MeshUtilities.LineSmoothingLevel smoothingLevel = MeshUtilities.LineSmoothingLevel.None)
            : base(provider)
        {
            vertices = vertices ?? new List<Double2>();
            SmoothingLevel = smoothingLevel;
            Color = fillColor;
            StrokeColor = strokeColor;

            TriangleVertices = new List<Double2>();
            if (fillColor.HasValue)
            {
                TriangleVertices.AddRange(triangulate ? MeshUtilities.TriangulatePolygon(vertices) : vertices.Take(vertices.Count - vertices.Count % 3));
            }

            LinePaths = new List<List<Double2>>();
            if (strokeColor.HasValue && vertices.Count > 1)
            {
                var path = new List<Double2>(vertices);
                if (closePath)
                {
                    path.Add(vertices[0]);
                }
                LinePaths.Add(path);
            }

            MapSpaceBoundingBox = GetBoundingBox(vertices);
        }

        /// <summary>
        /// An indexed shape: indices pick the triangles of its area from vertices (with or
        /// without a fill colour), and each list of outlineIndices is one stroke path.
        /// </summary>
        public PolygonOverlayElement(TileProviderBase provider, List<Double2> vertices, List<int> indices, List<List<int>> outlineIndices, uint? fillColor = null, uint? strokeColor = null,
            bool closePath = false)
            : base(provider)
        {
            vertices = vertices ?? new List<Double2>();
            Color = fillColor;
            StrokeColor = strokeColor;

            TriangleVertices = new List<Double2>();
            if (indices != null)
            {
                for (int i = 0; i + 2 < indices.Count; i += 3)
                {
                    TriangleVertices.Add(vertices[indices[i]]);
                    TriangleVertices.Add(vertices[indices[i + 1]]);
                    TriangleVertices.Add(vertices[indices[i + 2]]);
                }
            }

            LinePaths = new List<List<Double2>>();
            if (strokeColor.HasValue && outlineIndices != null)
            {
                foreach (var outline in outlineIndices.Where(o => o != null && o.Count > 1))
                {
                    var path = outline.Select(i => vertices[i]).ToList();
                    if (closePath)
                    {
                        path.Add(path[0]);
                    }
                    LinePaths.Add(path);
                }
            }

            MapSpaceBoundingBox = GetBoundingBox(vertices);
        }

        static AABS GetBoundingBox(IEnumerable<Double2> vertices)
        {
            var box = new AABS();
            foreach (var v in vertices)
            {
                box.Update(v);
            }
            return box;
        }

        /// <summary>
        /// Whether a map-space point hits the shape: inside its area, or within the stroke
        /// (half its width, in pixels scaled by pixelScale) of a stroke path.
        /// </summary>
        public bool ContainsPoint(Double2 p, double pixelScale = 1)
        {
            for (int i = 0; i + 2 < TriangleVertices.Count; i += 3)
            {
                if (InTriangle(p, TriangleVertices[i], TriangleVertices[i + 1], TriangleVertices[i + 2]))
                {
                    return true;
                }
            }

            if (LinePaths.Count == 0)
            {
                return false;
            }

            double tolerance = Math.Max(StrokeWidth, 1) * 0.5 * pixelScale * MapUnitsPerPixel;
            foreach (var path in LinePaths)
            {
                for (int i = 0; i + 1 < path.Count; i++)
                {
                    if (DistanceToSegment(p, path[i], path[i + 1]) <= tolerance)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        static bool InTriangle(Double2 p, Double2 a, Double2 b, Double2 c)
        {
            double d1 = Double2.Cross(b - a, p - a);
            double d2 = Double2.Cross(c - b, p - b);
            double d3 = Double2.Cross(a - c, p - c);
            bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(hasNeg && hasPos);
        }

        static double DistanceToSegment(Double2 p, Double2 a, Double2 b)
        {
            var ab = b - a;
            double lengthSq = ab.LengthSq();
            if (lengthSq == 0)
            {
                return Double2.Dist(p, a);
            }
            double t = Math.Max(0, Math.Min(1, Double2.Dot(p - a, ab) / lengthSq));
            return Double2.Dist(p, a + ab * t);
        }
    }
}
