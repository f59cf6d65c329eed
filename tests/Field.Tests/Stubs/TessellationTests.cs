using System;
using System.Collections.Generic;
using System.Linq;
using LibTessDotNet;
using RalsaRo.Geometry2D;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// GIS polygons are drawn from the triangles the tessellation returns: they must cover the polygon
	/// less its holes exactly, with counter-clockwise triangles.
	/// </summary>
	public class TessellationTests
	{
		static List<Double2> Ring(params double[] xy)
		{
			var ring = new List<Double2>();
			for (int i = 0; i < xy.Length; i += 2)
				ring.Add(new Double2(xy[i], xy[i + 1]));
			return ring;
		}

		static double TriangleArea(Double2 a, Double2 b, Double2 c)
		{
			return ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) / 2;
		}

		[Theory]
		// a square with a square hole (the hole given in the same direction as the outline)
		[InlineData(new double[] { 0, 0, 10, 0, 10, 10, 0, 10 }, new double[] { 3, 3, 7, 3, 7, 7, 3, 7 }, 84)]
		// a concave L-shape without a hole
		[InlineData(new double[] { 0, 0, 6, 0, 6, 2, 2, 2, 2, 6, 0, 6 }, null, 20)]
		// an island inside the hole of a frame: even-odd fills it again
		[InlineData(new double[] { 0, 0, 10, 0, 10, 10, 0, 10 }, new double[] { 2, 2, 8, 2, 8, 8, 2, 8, 4, 4, 6, 4, 6, 6, 4, 6 }, 68)]
		public void TrianglesCoverThePolygonLessItsHoles(double[] outline, double[] holes, double area)
		{
			var contours = new List<List<Double2>> { Ring(outline) };
			if (holes != null)
			{
				for (int i = 0; i < holes.Length; i += 8)
					contours.Add(Ring(holes.Skip(i).Take(8).ToArray()));
			}
			var points = contours.SelectMany(c => c).ToList();

			var indices = Mesher2DLibTess.Triangulate(contours, WindingRule.EvenOdd).ToList();

			Assert.Equal(0, indices.Count % 3);
			double total = 0;
			for (int i = 0; i < indices.Count; i += 3)
			{
				var t = TriangleArea(points[indices[i]], points[indices[i + 1]], points[indices[i + 2]]);
				Assert.True(t > 0, "triangle " + i / 3 + " is not counter-clockwise");
				total += t;
			}
			Assert.Equal(area, total, 6);
		}
	}
}
