using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using Common.Models;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Tests.Views;
using Field.Utilities;
using Field.ViewModels;
using RalsaRo.Geometry2D;
using Xunit;

namespace Field.Tests.Qr
{
	public class ZoneTapTests
	{
		/// <summary>
		/// A zone part as the project configuration gives it: a square of two triangles on the
		/// drawing, outlined.
		/// </summary>
		static ZoneDrawingPolygon Zone(string name, double from, double to)
		{
			var zone = new APP_Zone
			{
				Name = name,
				MapZoneMesh = new APP_ZoneMesh
				{
					Positions = new List<double> { from, from, to, from, to, to, from, to },
					Indices = new List<int> { 0, 1, 2, 0, 2, 3 },
					MeshContours = new List<APP_MeshContour> { new APP_MeshContour { ContourIndices = new List<int> { 0, 1, 2, 3, 0 } } },
				},
			};
			return new ZoneDrawingPolygon(zone, ZoneDrawingPolygon.GetPolygon(zone, null, BimSelection.From(new APP_FileStoreFile())));
		}

		/// <summary>
		/// A tap on the drawing selects the zones under it with every other part of the same zone,
		/// smallest first.
		/// </summary>
		[Theory]
		[InlineData(1.5, 1.5, "North 4, North 9, Core 16")]
		[InlineData(4, 4, "Core 16")]
		[InlineData(20, 20, "")]
		public void TapSelectsTheZonesUnderItWithAllTheirParts(double x, double y, string expected)
		{
			FormsTestPlatform.Init();
			var view = new DrawingTileMapView(SelectionMode.Normal, false)
			{
				Zones = new List<ZoneDrawingPolygon> { Zone("North", 0, 2), Zone("Core", 1, 5), Zone("North", 10, 13) },
			};

			var zones = view.GetZones(new Double2(x, y));

			Assert.Equal(expected, string.Join(", ", zones.Select(z => z.ZoneName + " " + z.Polygon.MapSpaceBoundingBox.Size.X * z.Polygon.MapSpaceBoundingBox.Size.Y)));
		}

		/// <summary>
		/// Which of the project's zones show on the open drawing: one of its building on the same
		/// drawing, or on the same placed level; a blank ID matches nothing.
		/// </summary>
		[Theory]
		[InlineData(300, "D1", null, true)]
		[InlineData(301, "D1", null, false)]
		[InlineData(300, "", "L1", true)]
		[InlineData(300, "D2", "L2", false)]
		[InlineData(300, null, null, false)]
		public void ZoneShowsOnItsDrawingOrPlacedLevel(int building, string drawing, string level, bool expected)
		{
			var selection = BimSelection.From(new APP_FileStoreFile());
			selection.BuildingData = new BuildingData { Building = new ViewBuilding { BaseID = 300 } };
			selection.Drawing = new ViewDrawing { ExternalID = "D1" };
			selection.Level = new ViewLevel { ExternalID = "L1", Type = LevelTypeEnum.Placed };

			Assert.Equal(expected, ZoneUtilities.ZoneIsOnDrawing(selection, new APP_Zone { BuildingBaseID = building, DrawingExternalID = drawing, LevelExternalID = level }));
		}
	}
}
