using System.Collections.Generic;
using System.Linq;
using Calbedex.GIS.Models;
using Field.Utilities;
using RalsaRo.Geometry2D;
using Xunit;

namespace Field.Tests.Qr
{
	public class GisTapTests
	{
		// Positions are latitude (X) and longitude (Y); 0.0001° of latitude is about 11 m.
		static readonly Double2 Tap = new Double2(55.0, 12.0);

		static GisGeometryGroup Group(int id, List<Double2> points = null, List<Line2D> lines = null, List<GeneralizedPolygon2D> polygons = null)
			=> new GisGeometryGroup(null, polygons, points, lines, id);

		static GeneralizedPolygon2D Square(double lat, double lon, double half, Polygon2D hole = null)
			=> new GeneralizedPolygon2D(
				new Polygon2D(new[] { new Double2(lat - half, lon - half), new Double2(lat + half, lon - half), new Double2(lat + half, lon + half), new Double2(lat - half, lon + half) }),
				hole == null ? null : new List<Polygon2D> { hole });

		/// <summary>
		/// A tap on the map selects the GIS groups near it: points and lines within the tap range,
		/// polygons only when the tap falls inside them (not in a hole), each with its distance.
		/// </summary>
		[Fact]
		public void TapSelectsTheGroupsWithinRange()
		{
			var layer = new GisGeometryLayer(new List<GisGeometryGroup>
			{
				// About 5.6 m north of the tap.
				Group(1, points: new List<Double2> { new Double2(55.00005, 12.0) }),
				// About 22 m north.
				Group(2, points: new List<Double2> { new Double2(55.0002, 12.0) }),
				// A line passing about 3.2 m east, whose ends are far away.
				Group(3, lines: new List<Line2D> { new Line2D(new List<Double2> { new Double2(54.999, 12.00005), new Double2(55.001, 12.00005) }) }),
				// A plot the tap lies in.
				Group(4, polygons: new List<GeneralizedPolygon2D> { Square(55.0, 12.0, 0.001) }),
				// A plot whose hole the tap lies in.
				Group(5, polygons: new List<GeneralizedPolygon2D> { Square(55.0, 12.0, 0.001, Square(55.0, 12.0, 0.0005).OuterPolygon) }),
			}, 1);

			var near = layer.GetNearbyGeometryGroups(Tap).OrderBy(x => x.Item2).ToList();

			Assert.Equal(new[] { 4, 3, 1 }, near.Select(x => x.Item1.GroupID));
			Assert.Equal(0, near[0].Item2);
			Assert.InRange(near[1].Item2, 3.0, 3.4);
			Assert.InRange(near[2].Item2, 5.4, 5.8);
		}
	}
}
