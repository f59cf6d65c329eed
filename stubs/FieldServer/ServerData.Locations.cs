// Stands in for the app's servers: the seed's locations. School Extension's BIM site has one building with two levels:
// the ground floor (placed, with rooms and a drawing cut from the 3D model) and the first floor (from the model, a
// plain drawing); a door and a wall in the 3D model; a zone layer with one zone (and its properties) on the ground
// floor; a markup and a link to the first floor on the ground floor plan; it shows the map and offers AR. Block A's 3D
// viewer has four saved filters: the demo user's own, a shared one, the group Site crew's and the work package
// Electrical installation's. Harbour Offices' site stays empty.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BIMProxy;
using Field.Service;
using Field.Utilities;

namespace FieldServer
{
	public partial class ServerData
	{
		static partial void SeedLocations(ServerData data)
		{
			var school = data.FindProject(1002);
			SeedBuilding(school);
			school.MapEnabled = true;
			school.HasTango = true;
		}

		/// <summary>
		/// Block A's saved 3D filters, over its door and wall (once the groups and work packages are seeded).
		/// </summary>
		static partial void SeedElementFilters(ServerData data)
		{
			var school = data.FindProject(1002);
			var building = school.Buildings.Single();
			var door = building.Elements.Single(e => e.Category == "Doors");
			var wall = building.Elements.Single(e => e.Category == "Walls");
			XElement Ids(params ServerElement[] elements) => new XElement("Ids", new XAttribute("Values", string.Join(" ", elements.Select(e => e.UniqueID))));
			XElement Property(ServerElement element, string key) => new XElement("Property", new XAttribute("Key", key), new XElement("Value", element.Properties[key]));
			int id = building.Building.BaseID * 10;
			building.ElementFilters.Add(new ServerElementFilter { ID = id + 1, Name = "My doors", Owner = data.FindUser(FreeBIMUtilities.DemoUserEmail), Descriptor = Ids(door) });
			building.ElementFilters.Add(new ServerElementFilter { ID = id + 2, Name = "Fire-rated elements", Descriptor = Property(door, "Fire rating") });
			building.ElementFilters.Add(new ServerElementFilter { ID = id + 3, Name = "Concrete walls", Group = school.Groups.Single(g => g.Name == "Site crew"), Descriptor = Property(wall, "Material") });
			building.ElementFilters.Add(new ServerElementFilter { ID = id + 4, Name = "Cable routes", WorkPackage = school.RoleWorkPackages.Values.Single(), Descriptor = Ids(door, wall) });
		}

		/// <summary>
		/// Site metres throughout: drawing (u, v) and room (x, y) both lie at site (x, elevation, -y).
		/// </summary>
		static void SeedBuilding(ServerProject project)
		{
			int id = project.ID * 10;
			var building = new ServerBuilding
			{
				Project = project,
				Building = new ViewBuilding { ID = id + 1, BaseID = id, Name = "Block A", Revision = 1, ConstructionType = BuildingConstructionTypeEnum.Building, Contains3D = true },
				Room2Site = Plan2Site(0),
			};
			building.Model = new ViewBuildingModel { ID = id + 2, Revision = 1, FileName = "BlockA.ifc" };
			var ground = new ViewLevel { ID = id + 3, ExternalID = "L00-" + project.ID, Name = "Ground floor", Type = LevelTypeEnum.Placed, Elevation = 0, CameraOffset = 1.6, DefaultDrawingExternalID = "A-100-" + project.ID };
			var first = new ViewLevel { ID = id + 4, ExternalID = "L01-" + project.ID, Name = "First floor", Type = LevelTypeEnum.REAL, Elevation = 3.5, DefaultDrawingExternalID = "A-101-" + project.ID };
			building.Levels.Add(ground);
			building.Levels.Add(first);

			var groundPlan = Drawing(building, ground, id + 5, "A-100-" + project.ID, "A-100 Ground floor plan", true);
			var firstPlan = Drawing(building, first, id + 6, "A-101-" + project.ID, "A-101 First floor plan", false);
			groundPlan.Markups.Add(new APP_DrawingMarkup { ShapeType = BuildMarkupShapeTypeEnum.Cloud, Color = 0xFFE53935, Coordinates = new List<double> { 15, 3, 25, 11 }, Label = "Check door width", LabelPositionU = 20, LabelPositionV = 13, LineThickness = 0.2 });
			groundPlan.Links.Add(new APP_DrawingLink { U = 30, V = 2, W = 8, H = 6, LinkExternalID = "stair-" + project.ID, DrawingID = firstPlan.Drawing.ID, BuildingID = building.Building.ID, Name = "Stair to first floor", DrawingName = firstPlan.Drawing.Name, DrawingExternalID = firstPlan.Drawing.ExternalID });

			building.Rooms[ground.ID] = new List<ViewRoom>
			{
				Room("R001-" + project.ID, "Classroom", "001", 2, 2, 14, 12, ("Area", "120 m²"), ("Finish", "Linoleum")),
				Room("R002-" + project.ID, "Corridor", "002", 14, 2, 26, 12, ("Area", "120 m²"), ("Finish", "Tiles")),
			};
			building.Rooms[first.ID] = new List<ViewRoom>();
			building.Elements.Add(new ServerElement { ID = 1, UniqueID = "door-D01-" + project.ID, Name = "Door D-01", Category = "Doors", CenterX = 14, CenterY = 1.05, CenterZ = -7, SizeX = 0.1, SizeY = 2.1, SizeZ = 1.0, Properties = { ["Fire rating"] = "EI30", ["Width"] = "1000 mm" } });
			building.Elements.Add(new ServerElement { ID = 2, UniqueID = "wall-W01-" + project.ID, Name = "Wall W-01", Category = "Walls", CenterX = 14, CenterY = 1.75, CenterZ = -3, SizeX = 0.2, SizeY = 3.5, SizeZ = 6, Properties = { ["Material"] = "Concrete" } });
			project.Buildings.Add(building);

			project.ZoneLayers.Add(new APP_ZoneLayer
			{
				ID = id + 7,
				Name = "Fire zones",
				Zones = new List<APP_Zone>
				{
					new APP_Zone
					{
						ID = id + 8,
						AreaID = id + 7,
						Name = "North wing",
						Color = 0x803949AB,
						BuildingBaseID = building.Building.BaseID,
						DrawingExternalID = groundPlan.Drawing.ExternalID,
						LevelExternalID = ground.ExternalID,
						ZoneProperties = new List<KeyValueShared> { new KeyValueShared { Key = "Fire class", Value = "EI 60" } },
						MapZoneMesh = new APP_ZoneMesh
						{
							Positions = new List<double> { 0, 0, 20, 0, 20, 15, 0, 15 },
							Indices = new List<int> { 0, 1, 2, 0, 2, 3 },
							MeshContours = new List<APP_MeshContour> { new APP_MeshContour { ContourIndices = new List<int> { 0, 1, 2, 3 } } },
						},
					},
				},
			});
		}

		static ServerDrawing Drawing(ServerBuilding building, ViewLevel level, int id, string externalID, string name, bool fromModel)
		{
			var drawing = new ServerDrawing
			{
				Building = building,
				Level = level,
				FromModel = fromModel,
				AreaFileID = id * 10,
				AreaFileRevisionID = id * 10 + 1,
				Drawing = new ViewDrawing
				{
					ID = id,
					ExternalID = externalID,
					Name = name,
					LevelExternalID = level.ExternalID,
					Discipline = "Architecture",
					Scale = 100,
					// The cache path is the server's address and ServerDrawing.Path, given when the drawing is sent.
					Geometry = new ViewDrawingGeoInfo { Drawing2Site = Plan2Site(level.Elevation ?? 0) },
				},
			};
			building.Drawings.Add(drawing);
			return drawing;
		}

		static ViewUVTransformation Plan2Site(double elevation)
		{
			return new ViewUVTransformation
			{
				Origin = new ViewUVTransformationVec3 { Y = elevation },
				UVec = new ViewUVTransformationVec3 { X = 1 },
				VVec = new ViewUVTransformationVec3 { Z = -1 },
			};
		}

		static ViewRoom Room(string uniqueID, string name, string number, double minX, double minY, double maxX, double maxY, params (string name, string value)[] parameters)
		{
			string F(double d) => d.ToString(CultureInfo.InvariantCulture);
			return new ViewRoom
			{
				UniqueID = uniqueID,
				Name = name,
				RoomNumber = number,
				MinElevation = 0,
				MaxElevation = 3.5,
				Triangles = "<Triangles coords=\"" + string.Join(" ", new[] { minX, minY, maxX, minY, maxX, maxY, minX, maxY }.Select(F)) + "\" indices=\"0 1 2 0 2 3\" />",
				Parameters = parameters.Select(p => new ViewElementParameter { Name = p.name, Value = p.value }).ToList(),
			};
		}
	}
}
