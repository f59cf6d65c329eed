// Part of the LibTessDotNet stand-in: triangulates one filled region (an outer contour and its holes) by
// joining each hole to the outline through a bridge edge and then clipping ears from the resulting ring.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LibTessDotNet
{
    internal static class EarClipper
    {
        internal struct VertexRef
        {
            public int Contour;
            public int Vertex;
        }

        private class Node
        {
            public VertexRef Ref;
            public double X, Y;
            public Node Prev, Next;

            public Node Copy()
            {
                return new Node { Ref = Ref, X = X, Y = Y };
            }
        }

        /// <summary>Triangles of the region, each counter-clockwise.</summary>
        public static List<(VertexRef, VertexRef, VertexRef)> Triangulate(List<ContourVertex[]> contours, int outer, List<int> holes)
        {
            var triangles = new List<(VertexRef, VertexRef, VertexRef)>();
            var ring = MakeRing(contours, outer, counterClockwise: true);
            if (ring == null)
                return triangles;

            // Holes are joined from the one reaching furthest right, so each bridge only crosses the
            // outline built so far.
            var holeRings = holes.Select(h => MakeRing(contours, h, counterClockwise: false)).Where(r => r != null)
                .Select(r => RightMost(r)).OrderByDescending(n => n.X).ToList();
            foreach (var holeStart in holeRings)
            {
                var bridge = FindBridge(holeStart, ring);
                if (bridge != null)
                    Split(bridge, holeStart);
            }

            ClipEars(ring, triangles);
            return triangles;
        }

        private static Node MakeRing(List<ContourVertex[]> contours, int contour, bool counterClockwise)
        {
            var vertices = contours[contour];
            var order = Enumerable.Range(0, vertices.Length).ToList();
            if ((Tess.SignedArea(vertices) > 0) != counterClockwise)
                order.Reverse();
            Node first = null, last = null;
            foreach (var i in order)
            {
                var node = new Node { Ref = new VertexRef { Contour = contour, Vertex = i }, X = vertices[i].Position.X, Y = vertices[i].Position.Y };
                if (first == null)
                {
                    first = node;
                }
                else
                {
                    last.Next = node;
                    node.Prev = last;
                }
                last = node;
            }
            if (first == null || first == last)
                return null;
            last.Next = first;
            first.Prev = last;
            return first;
        }

        private static Node RightMost(Node start)
        {
            var best = start;
            var p = start.Next;
            while (p != start)
            {
                if (p.X > best.X || (p.X == best.X && p.Y < best.Y))
                    best = p;
                p = p.Next;
            }
            return best;
        }

        /// <summary>
        /// A ray from the hole's right-most vertex m towards +x meets the outline first at i; the bridge
        /// goes to the outline vertex seen from m at the smallest angle to that ray (the edge's right end,
        /// unless an outline vertex lies inside the triangle m, i, end).
        /// </summary>
        private static Node FindBridge(Node m, Node outer)
        {
            double hx = m.X, hy = m.Y;
            double bestX = double.PositiveInfinity;
            Node candidate = null;
            var p = outer;
            do
            {
                var q = p.Next;
                if (p.Y != q.Y && Math.Min(p.Y, q.Y) <= hy && hy <= Math.Max(p.Y, q.Y))
                {
                    var x = p.X + (hy - p.Y) * (q.X - p.X) / (q.Y - p.Y);
                    if (x >= hx && x < bestX)
                    {
                        bestX = x;
                        if (x == hx)
                            return hy == p.Y ? p : hy == q.Y ? q : (p.X > q.X ? p : q);
                        candidate = p.X > q.X ? p : q;
                    }
                }
                p = q;
            } while (p != outer);

            if (candidate == null)
                return null;

            // An outline vertex inside the triangle (m, i, candidate) would hide the candidate.
            double ix = bestX, iy = hy;
            var best = candidate;
            double bestTan = double.PositiveInfinity;
            p = outer;
            do
            {
                if (p != candidate && p.X >= hx && !Same(p, candidate) && !(p.X == hx && p.Y == hy) &&
                    InTriangle(hx, hy, ix, iy, candidate.X, candidate.Y, p.X, p.Y))
                {
                    var tan = Math.Abs(hy - p.Y) / Math.Max(p.X - hx, 1e-300);
                    if ((tan < bestTan || (tan == bestTan && p.X < best.X)) && LocallyInside(p, m))
                    {
                        best = p;
                        bestTan = tan;
                    }
                }
                p = p.Next;
            } while (p != outer);

            // An earlier bridge doubled some vertices: of the copies, the bridge must leave from the
            // one whose corner the new diagonal enters.
            p = outer;
            do
            {
                if (Same(p, best) && LocallyInside(p, m))
                    return p;
                p = p.Next;
            } while (p != outer);
            return best;
        }

        /// <summary>Joins the rings of a and b by the diagonal a-b, doubling both ends.</summary>
        private static void Split(Node a, Node b)
        {
            var a2 = a.Copy();
            var b2 = b.Copy();
            var an = a.Next;
            var bp = b.Prev;

            a.Next = b;
            b.Prev = a;
            a2.Next = an;
            an.Prev = a2;
            b2.Next = a2;
            a2.Prev = b2;
            bp.Next = b2;
            b2.Prev = bp;
        }

        private static void ClipEars(Node ear, List<(VertexRef, VertexRef, VertexRef)> triangles)
        {
            int count = 1;
            for (var p = ear.Next; p != ear; p = p.Next)
                count++;

            var stop = ear;
            bool removedDegenerate = false;
            while (count > 3)
            {
                var prev = ear.Prev;
                var next = ear.Next;
                var turn = Area(prev, ear, next);
                if (turn == 0 && !removedDegenerate)
                {
                    // A vertex on a straight line (or a spike back along the edge) makes no triangle.
                    Remove(ear);
                    count--;
                    ear = stop = next;
                    continue;
                }
                if (turn > 0 && IsEar(ear) || removedDegenerate)
                {
                    if (turn > 0)
                        triangles.Add((prev.Ref, ear.Ref, next.Ref));
                    Remove(ear);
                    count--;
                    removedDegenerate = false;
                    // Going on from the vertex after next keeps the triangles from fanning around one point.
                    ear = stop = next.Next;
                    continue;
                }
                ear = next;
                if (ear == stop)
                {
                    // No ear in a whole round: the ring crosses itself. One vertex is cut off anyway so
                    // that the clipping ends.
                    removedDegenerate = true;
                }
            }
            if (count == 3 && Area(ear.Prev, ear, ear.Next) > 0)
                triangles.Add((ear.Prev.Ref, ear.Ref, ear.Next.Ref));
        }

        private static bool IsEar(Node ear)
        {
            var a = ear.Prev;
            var b = ear;
            var c = ear.Next;
            for (var p = c.Next; p != a; p = p.Next)
            {
                if (Same(p, a) || Same(p, b) || Same(p, c))
                    continue;
                if (InTriangle(a.X, a.Y, b.X, b.Y, c.X, c.Y, p.X, p.Y) && Area(p.Prev, p, p.Next) <= 0)
                    return false;
            }
            return true;
        }

        /// <summary>Whether the diagonal a-b starts into the ring's inside at a (the ring runs counter-clockwise).</summary>
        private static bool LocallyInside(Node a, Node b)
        {
            // At a convex vertex the inside is the wedge from a-next round to a-prev; at a reflex
            // vertex it is everything but the wedge from a-prev round to a-next.
            return Area(a.Prev, a, a.Next) >= 0
                ? Area2(a.X, a.Y, a.Next.X, a.Next.Y, b.X, b.Y) >= 0 && Area2(a.X, a.Y, b.X, b.Y, a.Prev.X, a.Prev.Y) >= 0
                : Area2(a.X, a.Y, a.Prev.X, a.Prev.Y, b.X, b.Y) < 0 || Area2(a.X, a.Y, b.X, b.Y, a.Next.X, a.Next.Y) < 0;
        }

        private static void Remove(Node p)
        {
            p.Next.Prev = p.Prev;
            p.Prev.Next = p.Next;
        }

        private static bool Same(Node a, Node b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        /// <summary>Positive when a, b, c turn counter-clockwise.</summary>
        private static double Area(Node a, Node b, Node c)
        {
            return Area2(a.X, a.Y, b.X, b.Y, c.X, c.Y);
        }

        private static double Area2(double ax, double ay, double bx, double by, double cx, double cy)
        {
            return (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
        }

        /// <summary>Inside or on the edge of the triangle a, b, c (either orientation).</summary>
        private static bool InTriangle(double ax, double ay, double bx, double by, double cx, double cy, double px, double py)
        {
            var d1 = Area2(ax, ay, bx, by, px, py);
            var d2 = Area2(bx, by, cx, cy, px, py);
            var d3 = Area2(cx, cy, ax, ay, px, py);
            var hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
            var hasPos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(hasNeg && hasPos);
        }
    }
}
