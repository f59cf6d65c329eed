// Stands in for LibTessDotNet's Tess: cuts polygons (outer contours with holes, nested to any depth) into
// triangles in the XY plane. Which side of each contour is filled follows the winding rule; each filled
// region (an outer contour with the holes directly inside it) is triangulated by ear clipping after its
// holes are joined to it by bridge edges. Contours must not cross one another: crossing edges get no new
// vertices here (the combine callback is never needed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace LibTessDotNet
{
    public class Tess
    {
        public const int Undef = ~0;

        private readonly List<ContourVertex[]> _contours = new List<ContourVertex[]>();

        public bool NoEmptyPolygons { get; set; }

        public ContourVertex[] Vertices { get; private set; }
        public int VertexCount { get; private set; }
        public int[] Elements { get; private set; }
        public int ElementCount { get; private set; }

        public void AddContour(IList<ContourVertex> vertices)
        {
            AddContour(vertices, ContourOrientation.Original);
        }

        public void AddContour(IList<ContourVertex> vertices, ContourOrientation forceOrientation)
        {
            var list = new List<ContourVertex>();
            foreach (var v in vertices)
            {
                if (list.Count > 0 && SamePosition(list[list.Count - 1], v))
                    continue;
                list.Add(v);
            }
            while (list.Count > 1 && SamePosition(list[0], list[list.Count - 1]))
                list.RemoveAt(list.Count - 1);

            if (forceOrientation != ContourOrientation.Original)
            {
                var area = SignedArea(list);
                if ((forceOrientation == ContourOrientation.Clockwise && area > 0) ||
                    (forceOrientation == ContourOrientation.CounterClockwise && area < 0))
                    list.Reverse();
            }
            _contours.Add(list.ToArray());
        }

        /// <summary>
        /// The normal argument is ignored in this stub, which always works in the XY plane.
        /// LibTessDotNet projects the vertices onto the plane given by normal, and computes a
        /// normal when a zero one is passed.
        /// </summary>
        public void Tessellate(WindingRule windingRule = WindingRule.EvenOdd, ElementType elementType = ElementType.Polygons,
            int polySize = 3, CombineCallback combineCallback = null, Vec3 normal = new Vec3())
        {
            if (polySize < 3)
                polySize = 3;

            var contours = _contours.Where(c => c.Length >= 3 && Math.Abs(SignedArea(c)) > 0).ToList();
            var regions = FindRegions(contours, windingRule);

            var usedVertices = new List<ContourVertex>();
            var vertexIndex = new Dictionary<(int, int), int>();
            int Index(int contour, int vertex)
            {
                if (!vertexIndex.TryGetValue((contour, vertex), out var index))
                {
                    index = usedVertices.Count;
                    usedVertices.Add(contours[contour][vertex]);
                    vertexIndex.Add((contour, vertex), index);
                }
                return index;
            }

            var elements = new List<int>();
            int elementCount = 0;
            if (elementType == ElementType.BoundaryContours)
            {
                // Each boundary contour as (first vertex, vertex count), outer contours counter-clockwise
                // and holes clockwise.
                foreach (var region in regions)
                {
                    foreach (var (contour, ccw) in new[] { (region.Outer, true) }.Concat(region.Holes.Select(h => (h, false))))
                    {
                        var order = Enumerable.Range(0, contours[contour].Length).ToList();
                        if ((SignedArea(contours[contour]) > 0) != ccw)
                            order.Reverse();
                        var start = usedVertices.Count;
                        foreach (var i in order)
                        {
                            usedVertices.Add(contours[contour][i]);
                        }
                        elements.Add(start);
                        elements.Add(order.Count);
                        elementCount++;
                    }
                }
            }
            else
            {
                // ConnectedPolygons is handled here just like Polygons, so each element holds only
                // vertex indices. LibTessDotNet instead follows each polygon's polySize vertex
                // indices with polySize indices of its neighbouring polygons.
                foreach (var region in regions)
                {
                    foreach (var (a, b, c) in EarClipper.Triangulate(contours, region.Outer, region.Holes))
                    {
                        elements.Add(Index(a.Contour, a.Vertex));
                        elements.Add(Index(b.Contour, b.Vertex));
                        elements.Add(Index(c.Contour, c.Vertex));
                        // When polySize is above 3, each element here is still one triangle, with
                        // its spare slots filled with Undef. LibTessDotNet instead merges
                        // triangles into convex polygons of up to polySize vertices.
                        for (int k = 3; k < polySize; k++)
                            elements.Add(Undef);
                        elementCount++;
                    }
                }
            }

            Vertices = usedVertices.ToArray();
            VertexCount = Vertices.Length;
            Elements = elements.ToArray();
            ElementCount = elementCount;
        }

        private class Region
        {
            public int Outer;
            public int Depth;
            public List<int> Holes = new List<int>();
        }

        /// <summary>
        /// Finds which contours bound a filled region. For each contour the winding number just inside
        /// and just outside it is counted from the contours around it; where the rule fills one side
        /// only, the contour is an outer boundary (inside filled) or a hole (outside filled). A hole
        /// belongs to the innermost outer boundary around it.
        /// </summary>
        private static List<Region> FindRegions(List<ContourVertex[]> contours, WindingRule rule)
        {
            int n = contours.Count;
            var sign = contours.Select(c => SignedArea(c) > 0 ? 1 : -1).ToArray();
            var contains = new bool[n, n];
            var depth = new int[n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    if (i == j)
                        continue;
                    contains[j, i] = ContainsContour(contours[j], contours[i]);
                    if (contains[j, i])
                        depth[i]++;
                }
            }

            var outers = new List<Region>();
            var holes = new List<int>();
            for (int i = 0; i < n; i++)
            {
                int windingOutside = 0;
                for (int j = 0; j < n; j++)
                    if (contains[j, i])
                        windingOutside += sign[j];
                var insideFilled = IsInside(rule, windingOutside + sign[i]);
                var outsideFilled = IsInside(rule, windingOutside);
                if (insideFilled && !outsideFilled)
                    outers.Add(new Region { Outer = i, Depth = depth[i] });
                else if (!insideFilled && outsideFilled)
                    holes.Add(i);
            }

            foreach (var hole in holes)
            {
                var parent = outers.Where(o => contains[o.Outer, hole]).OrderByDescending(o => o.Depth).FirstOrDefault();
                parent?.Holes.Add(hole);
            }
            return outers;
        }

        private static bool IsInside(WindingRule rule, int winding)
        {
            switch (rule)
            {
                case WindingRule.EvenOdd: return (winding & 1) == 1;
                case WindingRule.NonZero: return winding != 0;
                case WindingRule.Positive: return winding > 0;
                case WindingRule.Negative: return winding < 0;
                case WindingRule.AbsGeqTwo: return Math.Abs(winding) >= 2;
                default: return false;
            }
        }

        /// <summary>True when every vertex of inner that is not on outer's boundary lies inside outer.</summary>
        private static bool ContainsContour(ContourVertex[] outer, ContourVertex[] inner)
        {
            bool any = false;
            foreach (var v in inner)
            {
                var where = PointInPolygon(outer, v.Position.X, v.Position.Y);
                if (where < 0)
                    return false;
                if (where > 0)
                    any = true;
            }
            return any;
        }

        /// <summary>1 inside, 0 on the boundary, -1 outside.</summary>
        private static int PointInPolygon(ContourVertex[] polygon, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                double xi = polygon[i].Position.X, yi = polygon[i].Position.Y;
                double xj = polygon[j].Position.X, yj = polygon[j].Position.Y;
                var cross = (xj - xi) * (y - yi) - (yj - yi) * (x - xi);
                if (cross == 0 && Math.Min(xi, xj) <= x && x <= Math.Max(xi, xj) && Math.Min(yi, yj) <= y && y <= Math.Max(yi, yj))
                    return 0;
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside ? 1 : -1;
        }

        internal static double SignedArea(IList<ContourVertex> contour)
        {
            double area = 0;
            for (int i = 0, j = contour.Count - 1; i < contour.Count; j = i++)
                area += ((double)contour[j].Position.X - contour[i].Position.X) * ((double)contour[j].Position.Y + contour[i].Position.Y);
            return area / 2;
        }

        private static bool SamePosition(ContourVertex a, ContourVertex b)
        {
            return a.Position.X == b.Position.X && a.Position.Y == b.Position.Y;
        }
    }
}
