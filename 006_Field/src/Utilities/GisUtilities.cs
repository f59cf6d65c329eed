/*
 * Geometric helpers over GIS layers: finding the groups a location lies near or inside, and the
 * extent of a layer. GetNearbyGeometryGroups takes, for each group, the smallest of its point
 * distances and line distances, and sets it to zero when the location lies inside one of the
 * group's polygons and outside that polygon's holes. Line distance walks each consecutive pair of
 * points, projects the location onto each segment in raw coordinate space, and measures the
 * remaining gap with LocationHelper.GetDistance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Calbedex.GIS.Models;
using RalsaRo.Geometry2D;

namespace Field.Utilities
{
	public static class GisUtilities
	{
		/// <summary>
		/// How near (metres) a tap must fall to a GIS group to select it; no figure in the code gives
		/// it, so this is a chosen value.
		/// </summary>
		public const double TapRange = 10;

		/// <summary>
		/// Returns each group within range (metres; by default how near a tap must fall) of the
		/// location with its nearest distance; a location inside a polygon gives 0.
		/// </summary>
		public static List<(GisGeometryGroup, double)> GetNearbyGeometryGroups(this GisGeometryLayer layer, Double2 latLon, double range = TapRange)
		{
			var groups = new List<(GisGeometryGroup, double)>();

			foreach (var group in layer.Groups)
			{
				// Appending double.MaxValue keeps Min from throwing on a group with no points;
				// such a group starts at MaxValue and drops out unless a line or polygon brings it
				// into range.
				var minDistance = group.Points
					.Select(point => LocationHelper.GetDistance(point.X, point.Y, latLon.X, latLon.Y))
					.Append(double.MaxValue)
					.Min();

				// The point minimum is appended so the result is the smaller of both, and a group
				// without lines keeps it unchanged.
				minDistance = group.Lines
					.Select(line => line.NearestPointToLine(latLon))
					.Append(minDistance)
					.Min();

				if (group.Polygons.Any(polygon => polygon.IsWithinPolygon(latLon)))
				{
					minDistance = 0;
				}

				// The range is inclusive: with the default range, a group whose nearest distance
				// is exactly 10 is kept.
				if (minDistance <= range)
				{
					groups.Add((group, minDistance));
				}
			}

			return groups;
		}

		private static Double2 GetClosestPointOnLineSegment(Double2 p1, Double2 p2, Double2 point)
		{
			var d = p2 - p1;
			// A zero-length segment would divide by zero below, so its single point is returned.
			if (d.LengthSq() == 0)
			{
				return p1;
			}

			// t is where the point projects onto the segment, as a fraction of its length. For
			// example, p1 (0,0), p2 (4,0) and point (1,3) give t = 4/16 = 0.25, so the closest
			// point is (1,0); t outside 0..1 is clamped to the nearer end.
			var t = Double2.Dot(point - p1, d) / d.LengthSq();

			if (t < 0)
			{
				return p1;
			}

			if (t > 1)
			{
				return p2;
			}

			return p1 + d * t;
		}

		private static double NearestPointOnLineSegment(Double2 start, Double2 end, Double2 check)
		{
			var p = GetClosestPointOnLineSegment(start, end, check);
			return LocationHelper.GetDistance(p.X, p.Y, check.X, check.Y);
		}

		private static double NearestPointToLine(this Line2D line, Double2 check)
		{
			var distance = double.MaxValue;
			// A line with fewer than two points has no segment and returns double.MaxValue, which
			// never wins the minimum in the caller.
			for (var i = 0; i < line.Points.Count - 1; i++)
			{
				distance = Math.Min(distance, NearestPointOnLineSegment(line.Points[i], line.Points[i + 1], check));
			}

			return distance;
		}

		private static bool IsWithinPolygon(this GeneralizedPolygon2D polygon, Double2 check)
		{
			// A point inside the outer ring counts only if no hole contains it.
			return polygon.OuterPolygon.ContainsPoint(check) && polygon.InnerPolygons.All(hole => !hole.ContainsPoint(check));
		}

		public static AABS GetBoundingBox(this GisGeometryLayer layer)
		{
			// The bounds are seeded with opposite extremes so the first point sets both; a layer
			// with no points returns min at double.MaxValue and max at double.MinValue.
			var minX = double.MaxValue;
			var maxX = double.MinValue;
			var minY = double.MaxValue;
			var maxY = double.MinValue;

			foreach (var group in layer.Groups)
			{
				foreach (var point in group.Points)
				{
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
					minY = Math.Min(minY, point.Y);
					maxY = Math.Max(maxY, point.Y);
				}

				foreach (var point in group.Lines.SelectMany(line => line.Points))
				{
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
					minY = Math.Min(minY, point.Y);
					maxY = Math.Max(maxY, point.Y);
				}

				// Only the outer ring of each polygon is read here.
				foreach (var point in group.Polygons.SelectMany(polygon => polygon.OuterPolygon.Points))
				{
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
					minY = Math.Min(minY, point.Y);
					maxY = Math.Max(maxY, point.Y);
				}
			}

			return new AABS(new Double2(minX, minY), new Double2(maxX, maxY));
		}
	}
}
