/*
 * Exercises GisTransformHelper built from LatLongMapping text. In manual mapping, a
 * latitude/longitude origin is pinned to a world origin and offsets become metres, with north
 * along minus Z. Unreadable text gives an invalid transform. Grid files are read from the two CSV
 * entries of a zip archive.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using RalsaRo.Util;
using Xunit;

namespace Field.Tests.Util
{
	public class GisTransformTests
	{
		/// <summary>
		/// Manual mapping with North 0 pins latitude 55.6761, longitude 12.5683 to world X 100, Z
		/// 200.
		/// </summary>
		const string ManualMapping = "<LatLongMapping ManualMapping=\"true\" North=\"0\"><GisOrigo x=\"55.6761\" y=\"12.5683\"/><WorldOrigo x=\"100\" y=\"200\"/></LatLongMapping>";

		/// <summary>
		/// Throws if called, so any manual-mapping test that reprojects fails.
		/// </summary>
		static readonly Func<double[], string, string, double[]> NoProjection = (p, from, to) => throw new InvalidOperationException("a manual mapping must not reproject");

		[Fact]
		public void ManualMappingPlacesTheGisOrigoAtTheWorldOrigo()
		{
			var gis = new GisTransformHelper(ManualMapping, NoProjection, null);

			var world = gis.LatLongToWorld(55.6761, 12.5683);

			Assert.True(gis.ManualMapping);
			Assert.True(gis.GisTransformValid());
			Assert.Equal(100, world.X, 6);
			// Height stays zero; the world origin's y becomes world Z.
			Assert.Equal(0, world.Y, 6);
			Assert.Equal(200, world.Z, 6);
		}

		[Fact]
		public void ManualMappingGivesMetresWithNorthTowardsMinusZ()
		{
			var gis = new GisTransformHelper(ManualMapping, NoProjection, null);

			// 0.001 degree of latitude is about 111.3 m.
			var world = gis.LatLongToWorld(55.6771, 12.5683);

			Assert.Equal(100, world.X, 3);
			Assert.InRange(200 - world.Z, 110.8, 111.8);
		}

		[Fact]
		public void ManualMappingWorldToLatLongInvertsLatLongToWorld()
		{
			// A non-zero North rotation checks that the inverse also undoes the rotation.
			var mapping = ManualMapping.Replace("North=\"0\"", "North=\"0.3\"");
			var gis = new GisTransformHelper(mapping, NoProjection, null);

			var back = gis.WorldToLatLong(gis.LatLongToWorld(55.70, 12.60));

			Assert.Equal(55.70, back.X, 9);
			Assert.Equal(12.60, back.Y, 9);
		}

		[Fact]
		public void UnreadableMappingIsNotValid()
		{
			var gis = new GisTransformHelper("not xml", NoProjection, null);

			Assert.False(gis.GisTransformValid());
		}

		[Fact]
		public void GridFileIsReadFromTheZipEntries()
		{
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			{
				foreach (var name in new[] { "toWSG84.csv", "fromWSG84.csv" })
				{
					using (var writer = new StreamWriter(archive.CreateEntry(name).Open(), Encoding.UTF8))
						writer.Write("1,2,0.5,0.25,3,4,0.1,0.2\n\n5,6,0,0,7,8,0,0\n");
				}
			}

			var grid = GisTransformHelper.ReadGridFile(zip.ToArray());

			Assert.Equal(2, grid.Width);
			Assert.Equal(2, grid.Height);
			Assert.Equal(4, grid.GridToWSG84.Count);
			Assert.Equal(0.25, grid.GridToWSG84[0].OffsetY);
			Assert.Equal(7, grid.GridFromWSG84[3].x);
		}
	}
}
