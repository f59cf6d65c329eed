/*
 * Drives GisTransformHelper with a linear reprojection, so every world coordinate can be worked
 * out by hand. The last two tests use real proj4 strings through ReprojectPoints.
 */
using System;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using RalsaRo.Util;
using Xunit;

namespace Field.Tests.Util
{
	/// <summary>
	/// The projected (EPSG) path: reprojection, then offset, scale, rotation and XY swap.
	/// </summary>
	public class ProjectionTests
	{
		const string Wgs84 = "+proj=longlat +datum=WGS84 +no_defs";

		// A stand-in projection: longitude/latitude in, (lon*1000, lat*2000) out, and back.
		static double[] Reproject(double[] p, string from, string to)
		{
			if (from == Wgs84)
				return new[] { p[0] * 1000, p[1] * 2000 };
			// Any call that does not start from WGS84 must go back to it, or the test fails.
			Assert.Equal(Wgs84, to);
			return new[] { p[0] / 1000, p[1] / 2000 };
		}

		static EPSGCoordinateSystemEntry Entry(double offsetX, double offsetY, double scale, double rotation, bool inverted)
		{
			// Builds an EastNorth entry whose advanced settings carry the given offset, scale,
			// rotation and inversion; the remaining arguments are left empty.
			return new EPSGCoordinateSystemEntry("1", "", "", "+proj=test", new Double2(), null, EPSGAxisOrder.EastNorth, false,
				new AdvancedSetting { OffsetX = offsetX, OffsetY = offsetY, Scale = scale, Rotation = rotation, Inverted = inverted });
		}

		[Fact]
		public void LatLongGoesToProjectionAsLonLatThenOffsetAndScaleWithNorthAsMinusZ()
		{
			var gis = new GisTransformHelper(Entry(10, 20, 2, 0, false), Reproject);

			var world = gis.LatLongToWorld(55, 12);

			// Longitude 12 becomes 12000, plus offset 10 gives 12010, times scale 2 gives 24020.
			// Latitude 55 becomes 110000, plus 20, times 2 gives 220040, which is negated as Z.
			Assert.Equal((12 * 1000 + 10) * 2, world.X, 6);
			Assert.Equal(-(55 * 2000 + 20) * 2, world.Z, 6);
		}

		[Fact]
		public void ProjectedWorldToLatLongInvertsLatLongToWorld()
		{
			// A negative offset, a scale below one, rotation and inversion together check that
			// WorldToLatLong undoes every step.
			var gis = new GisTransformHelper(Entry(-5, 7, 0.5, 0.4, true), Reproject);

			var back = gis.WorldToLatLong(gis.LatLongToWorld(55.5, 12.25));

			Assert.Equal(55.5, back.X, 9);
			Assert.Equal(12.25, back.Y, 9);
		}

		[Fact]
		public void MappingTextSelectsTheProjectedPath()
		{
			// ManualMapping false with a code selects the projected path: with Scale 1 and OffsetX
			// 3, longitude 2 maps to X 2003.
			var mapping = "<LatLongMapping ManualMapping=\"false\" CoordinateSystemID=\"25832\" CoordinateSystemCode=\"+proj=test\" Scale=\"1\" OffsetX=\"3\"/>";
			var gis = new GisTransformHelper(mapping, Reproject, null);

			var world = gis.LatLongToWorld(1, 2);

			Assert.False(gis.ManualMapping);
			Assert.Equal("+proj=test", gis.GetCoordinateSystem().Code);
			Assert.Equal(2 * 1000 + 3, world.X, 6);
		}

		[Theory]
		[InlineData(EPSGAxisOrder.NorthEast, 2, 1)]
		[InlineData(EPSGAxisOrder.EastNorth, 1, 2)]
		public void AxisOrderSwapsNorthFirstSystems(EPSGAxisOrder order, double x, double y)
		{
			var entry = Entry(0, 0, 1, 0, false);
			entry.AxisOrder = order;

			// NorthEast systems swap the two components; EastNorth keeps them.
			var corrected = new GisTransformHelper(entry, Reproject).GetCorrectedXY(new Double2(1, 2));

			Assert.Equal(new Double2(x, y), corrected);
		}

		[Fact]
		public void Proj4DefinitionsReprojectThroughProjNet()
		{
			var utm = CalbedexDotSpatialUtilities.ReprojectPoints(new[] { 9.0, 10.0 }, Wgs84, "+proj=utm +zone=32 +ellps=GRS80 +units=m +no_defs");

			// Longitude 9 is the central meridian of UTM zone 32, so the easting is exactly
			// 500000.
			Assert.Equal(500000, utm[0], 3);
			Assert.Equal(1105412.49, utm[1], 1);
		}

		[Fact]
		public void ProjectedMappingRoundTripsThroughARealProjection()
		{
			// The offsets move UTM coordinates near the test point into a small world range, which
			// the InRange check on X relies on.
			var mapping = "<LatLongMapping ManualMapping=\"false\" CoordinateSystemCode=\"+proj=utm +zone=32 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs\" OffsetX=\"-720000\" OffsetY=\"-6170000\"/>";
			var gis = new GisTransformHelper(mapping, CalbedexDotSpatialUtilities.ReprojectPoints, null);

			var world = gis.LatLongToWorld(55.6761, 12.5683);
			var back = gis.WorldToLatLong(world);

			Assert.InRange(world.X, 0, 10000);
			Assert.Equal(55.6761, back.X, 6);
			Assert.Equal(12.5683, back.Y, 6);
		}
	}
}
