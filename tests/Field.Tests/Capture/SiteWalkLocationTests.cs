/*
 * Checks the rules for where a site walk may be placed. ValidBuildingAndDrawing takes a building
 * and an optional drawing and returns a flag with a message, where "ok" means valid.
 * ValidLocationForSiteWalk refuses map, 3D and AR selections and returns the reason through an out
 * message. Building builds just enough of the BIM model for each rule. The fixture keeps a project
 * cache open for the whole test.
 */
using System;
using System.Collections.Generic;
using BIMProxy;
using Common.DependencyServices;
using Field.Caching;
using Field.Models;
using Field.Utilities;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Capture
{
	public class SiteWalkLocationTests : IDisposable
	{
		/// <summary>
		/// A location is looked up in the open project's BIM data: a project is open (its BIM data not loaded).
		/// </summary>
		readonly CommonLibrary.TestProjectCache project = new CommonLibrary.TestProjectCache("walk@example.test");

		public void Dispose() => project.Dispose();

		/// <summary>
		/// A building with one level (LVL-1) and, when vy is given, a drawing placed on site with its
		/// V axis along (0, vy, 1 - vy): 0 lies flat, 1 stands upright.
		/// </summary>
		static (BuildingData, ViewDrawingGeoInfo) Building(bool has3D, LevelTypeEnum levelType, BuildingConstructionTypeEnum construction, double? vy)
		{
			var building = new BuildingData
			{
				Building = new ViewBuilding { Contains3D = has3D, ConstructionType = construction },
				Levels = new List<ViewLevel> { new ViewLevel { ID = 1, ExternalID = "LVL-1", Type = levelType } },
			};
			// A null vy leaves the drawing out altogether.
			var drawing = vy == null ? null : new ViewDrawingGeoInfo
			{
				Drawing2Site = new ViewUVTransformation { VVec = new ViewUVTransformationVec3 { X = 0, Y = vy.Value, Z = 1 - vy.Value } },
			};
			return (building, drawing);
		}

		/// <summary>
		/// A planning level passes with no drawing. A building without 3D fails first. An upright
		/// drawing fails. A REAL level, or a level ID the building lacks, counts as unmapped. A
		/// Volumes building accepts an unknown level ID while it has a flat drawing, but not
		/// without one.
		/// </summary>
		[Theory]
		[InlineData(true, LevelTypeEnum.Placed, BuildingConstructionTypeEnum.Building, 0.0, "LVL-1", "ok")]
		[InlineData(true, LevelTypeEnum.Planning, BuildingConstructionTypeEnum.Building, null, "LVL-1", "ok")]
		[InlineData(false, LevelTypeEnum.Placed, BuildingConstructionTypeEnum.Building, 0.0, "LVL-1", "SiteWalks cannot be created on building without 3D")]
		[InlineData(true, LevelTypeEnum.Placed, BuildingConstructionTypeEnum.Building, 1.0, "LVL-1", "SiteWalks cannot be created on vertical drawings")]
		[InlineData(true, LevelTypeEnum.REAL, BuildingConstructionTypeEnum.Building, 0.0, "LVL-1", "SiteWalks cannot be created on unmapped drawings")]
		[InlineData(true, LevelTypeEnum.Placed, BuildingConstructionTypeEnum.Building, 0.0, "LVL-9", "SiteWalks cannot be created on unmapped drawings")]
		[InlineData(true, LevelTypeEnum.Placed, BuildingConstructionTypeEnum.Volumes, 0.0, "LVL-9", "ok")]
		[InlineData(true, LevelTypeEnum.Placed, BuildingConstructionTypeEnum.Volumes, null, "LVL-9", "SiteWalks cannot be created on unmapped drawings")]
		public void WalkNeedsA3DBuildingAndAPlacedLevelUnderAFlatDrawing(bool has3D, LevelTypeEnum levelType, BuildingConstructionTypeEnum construction, double? vy, string levelID, string expected)
		{
			var (building, drawing) = Building(has3D, levelType, construction, vy);

			var (valid, message) = SiteWalkLocationUtilities.ValidBuildingAndDrawing(building, drawing, false, levelID);

			Assert.Equal(expected, message);
			// The flag is true exactly when the message is "ok".
			Assert.Equal(expected == "ok", valid);
		}

		[Theory]
		[InlineData(Common.Models.LocationType.Map, false, "SiteWalks cannot be created on maps")]
		[InlineData(Common.Models.LocationType.View3D, false, "SiteWalks cannot be created on 3D")]
		[InlineData(Common.Models.LocationType.NonWall, true, "SiteWalks cannot be created in AR")]
		public void WalkCannotStartOnAMapIn3DOrInAR(Common.Models.LocationType type, bool twinBim, string expected)
		{
			var selection = BimSelection.From(3);
			selection.LocationType = type;
			selection.TwinBIM = twinBim;

			// Every row here is refused, and the out message says why.
			Assert.False(SiteWalkLocationUtilities.ValidLocationForSiteWalk(selection, out var message));
			Assert.Equal(expected, message);
		}
	}
}
