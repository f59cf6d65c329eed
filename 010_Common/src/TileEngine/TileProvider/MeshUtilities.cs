using System;
using System.Collections.Generic;
using RalsaRo.Geometry2D;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// Builds the 2D meshes of overlay shapes in map space.
    /// </summary>
    public static class MeshUtilities
    {
        /// <summary>
        /// How much the renderer smooths (antialiases) an overlay's edges.
        /// </summary>
        public enum LineSmoothingLevel
        {
            None,
            Soft,
            Medium
        }

        /// <summary>
        /// Fills a simple polygon (either winding) with triangles by ear clipping, three vertices a
        /// triangle. Fewer than three vertices give no triangles.
        /// </summary>
        public static List<Double2> TriangulatePolygon(List<Double2> polygon)
        {
            var result = new List<Double2>();
            if (polygon == null || polygon.Count < 3)
            {
                return result;
            }

            var indices = new List<int>();
            for (int i = 0; i < polygon.Count; i++)
            {
                indices.Add(i);
            }
            // Ears are convex corners in the polygon's own winding.
            double sign = SignedArea(polygon) >= 0 ? 1 : -1;

            int guard = polygon.Count * polygon.Count;
            while (indices.Count > 3 && guard-- > 0)
            {
                bool clipped = false;
                for (int i = 0; i < indices.Count; i++)
                {
                    var a = polygon[indices[(i + indices.Count - 1) % indices.Count]];
                    var b = polygon[indices[i]];
                    var c = polygon[indices[(i + 1) % indices.Count]];
                    if (Double2.Cross(b - a, c - b) * sign <= 0)
                    {
                        continue;
                    }

                    bool containsOther = false;
                    foreach (var j in indices)
                    {
                        var p = polygon[j];
                        if (p == a || p == b || p == c)
                        {
                            continue;
                        }
                        if (InTriangle(p, a, b, c))
                        {
                            containsOther = true;
                            break;
                        }
                    }
                    if (containsOther)
                    {
                        continue;
                    }

                    result.Add(a);
                    result.Add(b);
                    result.Add(c);
                    indices.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    break;
                }
            }

            if (indices.Count == 3)
            {
                result.Add(polygon[indices[0]]);
                result.Add(polygon[indices[1]]);
                result.Add(polygon[indices[2]]);
            }
            return result;
        }

        /// <summary>
        /// A line of the given width along the points, as two triangles a segment.
        /// </summary>
        public static List<Double2> TriangulatePolyline(List<Double2> points, double width)
        {
            var result = new List<Double2>();
            if (points == null)
            {
                return result;
            }

            double half = width * 0.5;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                var a = points[i];
                var b = points[i + 1];
                var direction = b - a;
                if (direction.LengthSq() == 0)
                {
                    continue;
                }
                direction = direction.Normalize();
                var normal = new Double2(-direction.Y, direction.X) * half;

                result.Add(a + normal);
                result.Add(a - normal);
                result.Add(b + normal);
                result.Add(b + normal);
                result.Add(a - normal);
                result.Add(b - normal);
            }
            return result;
        }

        /// <summary>
        /// The dashes of the straight line from line[0] to line[1]: dashCount dashes with equal gaps
        /// between, as start and end point of each dash.
        /// </summary>
        public static List<Double2> CreateDashedLine(List<Double2> line, int dashCount)
        {
            var result = new List<Double2>();
            if (line == null || line.Count < 2 || dashCount <= 0)
            {
                return result;
            }

            var start = line[0];
            var step = (line[1] - start) / (2 * dashCount - 1);
            for (int i = 0; i < dashCount; i++)
            {
                result.Add(start + step * (2 * i));
                result.Add(start + step * (2 * i + 1));
            }
            return result;
        }

        /// <summary>
        /// The dashes of an arc around line[0] through line[1], turning by angle radians (clockwise
        /// when negativeDirection is set), as start and end point of each dash.
        /// </summary>
        public static List<Double2> CreateCircularDashedLine(List<Double2> line, int dashCount, double angle, bool negativeDirection)
        {
            var result = new List<Double2>();
            if (line == null || line.Count < 2 || dashCount <= 0)
            {
                return result;
            }

            var center = line[0];
            var radiusVector = line[1] - center;
            double radius = radiusVector.Length();
            double startAngle = Math.Atan2(radiusVector.Y, radiusVector.X);
            double sweep = Math.Abs(angle) * (negativeDirection ? -1 : 1);
            double step = sweep / (2 * dashCount - 1);

            for (int i = 0; i < dashCount; i++)
            {
                double a0 = startAngle + step * (2 * i);
                double a1 = startAngle + step * (2 * i + 1);
                result.Add(center + new Double2(Math.Cos(a0), Math.Sin(a0)) * radius);
                result.Add(center + new Double2(Math.Cos(a1), Math.Sin(a1)) * radius);
            }
            return result;
        }

        static double SignedArea(List<Double2> polygon)
        {
            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                area += Double2.Cross(polygon[i], polygon[(i + 1) % polygon.Count]);
            }
            return area * 0.5;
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
    }
}
