using System;
using System.Collections.Generic;

namespace RalsaRo.Geometry2D
{
	/// <summary>
	/// Plane geometry on point lists and segments.
	/// </summary>
	public static class Tools2D
	{
		/// <summary>
		/// Shoelace area of the closed ring through the points: positive when they run
		/// counter-clockwise (X right, Y up), negative when clockwise.
		/// </summary>
		public static double Area2D(IList<Double2> points)
		{
			double area = 0;
			for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
				area += Double2.Cross(points[j], points[i]);
			return area * 0.5;
		}

		public static bool IsCounterClockwise(IList<Double2> points)
		{
			return Area2D(points) > 0;
		}

		/// <summary>
		/// Shortest distance from p to the segment a-b (to a itself when a and b coincide).
		/// </summary>
		public static double DistanceToLineSegment(Double2 a, Double2 b, Double2 p)
		{
			var d = b - a;
			var lengthSq = d.LengthSq();
			if (lengthSq == 0)
				return Double2.Dist(a, p);
			var t = Math.Max(0, Math.Min(1, Double2.Dot(p - a, d) / lengthSq));
			return Double2.Dist(a + d * t, p);
		}

		/// <summary>
		/// Distance from p to the rectangle spanned by the two corners; 0 inside it.
		/// </summary>
		public static double GetDistanceFromPointToAxisAlignedRectangle(Double2 p, Double2 corner1, Double2 corner2)
		{
			var min = Double2.Min(corner1, corner2);
			var max = Double2.Max(corner1, corner2);
			var dx = Math.Max(Math.Max(min.X - p.X, 0), p.X - max.X);
			var dy = Math.Max(Math.Max(min.Y - p.Y, 0), p.Y - max.Y);
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// The point where segments a1-a2 and b1-b2 cross, or null when they do not. Parallel
		/// segments (cross product within epsilon) count as not crossing; the segment ends are
		/// narrowed by epsilon, so segments that only touch at an end (the neighbouring edges of
		/// an outline) do not count as crossing.
		/// </summary>
		public static Double2? LineSegmentLineSegmentIntersection(Double2 a1, Double2 a2, Double2 b1, Double2 b2, double epsilon)
		{
			var r = a2 - a1;
			var s = b2 - b1;
			var denominator = Double2.Cross(r, s);
			if (Math.Abs(denominator) <= epsilon)
				return null;
			var t = Double2.Cross(b1 - a1, s) / denominator;
			var u = Double2.Cross(b1 - a1, r) / denominator;
			if (t <= epsilon || t >= 1 - epsilon || u <= epsilon || u >= 1 - epsilon)
				return null;
			return a1 + r * t;
		}
	}
}
