// Stands in for the BIM proxy (BIMProxy.ProxyClient's server): a site's buildings, their levels, drawing hierarchy,
// drawings, rooms, the models the drawings were cut from, and the 3D model's files: the element index elements.xml
// (LuceneAccess's format) and a node file. All from the project's ServerBuilding list (ServerData.Locations.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BIMProxy;

namespace FieldServer
{
	public partial class BimProxyService
	{
		/// <summary>The node file of a building's 3D model (its elements' boxes; the app does not read node buffers yet).</summary>
		public const string NodeFileName = "model.nodes";
		public const string ElementIndexFileName = "elements.xml";

		/// <summary>The server's address, for the drawings' cache paths (ServerHost sets it).</summary>
		public Func<string> BaseUrl = () => "http://localhost:" + ServerHost.LocalPort + "/";

		/// <summary>
		/// Changes with the site's (or the building's) BIM data.
		/// </summary>
		public string CacheTagGet2(int siteID, int? buildingBaseID)
		{
			CheckSite(siteID);
			if (buildingBaseID.HasValue)
			{
				var building = Building(buildingBaseID.Value);
				return "building-" + building.Building.ID + "-" + building.Changes;
			}
			return "site-" + project.ID + "-" + string.Join(".", project.Buildings.Select(b => b.Building.ID + ":" + b.Changes));
		}

		public List<ViewBuilding> BuildingGetForSite2(int siteID, bool onlyLatestRevisions, string bimTag, bool includeDeleted)
		{
			CheckSite(siteID);
			return project.Buildings.Select(b => new ViewBuilding
			{
				ID = b.Building.ID,
				BaseID = b.Building.BaseID,
				Name = b.Building.Name,
				Revision = b.Building.Revision,
				ConstructionType = b.Building.ConstructionType,
				Contains3D = b.Building.Contains3D,
				CachePath = BaseUrl() + "bim/site/" + project.ID + "/buildings/" + b.Building.ID,
				BuildingTransformID = b.Building.BuildingTransformID,
			}).ToList();
		}

		/// <summary>
		/// The levels of a building revision; placed and planning levels only with includePlaced.
		/// </summary>
		public List<ViewLevel> LevelGetForBuilding(int buildingID, bool includePlaced)
		{
			return Revision(buildingID).Levels.Where(l => includePlaced || l.Type == LevelTypeEnum.REAL).OrderBy(l => l.Elevation).ToList();
		}

		/// <summary>
		/// The building as a tree: the building, its levels (with their default drawing; placed ones with their
		/// elevation, for a level cut) and their drawings, as asked for.
		/// </summary>
		public List<DrawingHierarchyItem> DrawingHierarchyGet(int siteID, int buildingBaseID, bool includeDrawings, bool includeEmptyLevels, bool includeLevels, bool includeMaps, bool includeDesignObjects)
		{
			CheckSite(siteID);
			var building = Building(buildingBaseID);
			DrawingHierarchyItem DrawingItem(ServerDrawing d) => new DrawingHierarchyItem
			{
				Type = DrawingHierarchyTypeEnum.Drawing,
				Label = d.Drawing.Name,
				BuildingBaseID = buildingBaseID,
				LevelExternalID = d.Level.ExternalID,
				DrawingID = d.Drawing.ID,
				Drawing = d.View(BaseUrl()),
			};
			var children = new List<DrawingHierarchyItem>();
			foreach (var level in building.Levels.OrderBy(l => l.Elevation))
			{
				var drawings = includeDrawings ? building.Drawings.Where(d => d.Level == level).Select(DrawingItem).ToList() : new List<DrawingHierarchyItem>();
				if (!includeLevels)
				{
					children.AddRange(drawings);
					continue;
				}
				if (drawings.Count == 0 && !includeEmptyLevels)
					continue;
				children.Add(new DrawingHierarchyItem
				{
					Type = DrawingHierarchyTypeEnum.Level,
					Label = level.Name,
					BuildingBaseID = buildingBaseID,
					LevelExternalID = level.ExternalID,
					Elevation = level.Type == LevelTypeEnum.Placed ? level.Elevation : null,
					DefaultDrawingID = building.Drawings.FirstOrDefault(d => d.Drawing.ExternalID == level.DefaultDrawingExternalID)?.Drawing.ID,
					Children = drawings,
				});
			}
			return new List<DrawingHierarchyItem>
			{
				new DrawingHierarchyItem { Type = DrawingHierarchyTypeEnum.Building, Label = building.Building.Name, BuildingBaseID = buildingBaseID, Children = children },
			};
		}

		/// <summary>
		/// A drawing of the site; one of another project's site is refused.
		/// </summary>
		public ViewDrawing DrawingGet(int drawingID, int? buildingBaseID)
		{
			return Drawing(drawingID).View(BaseUrl());
		}

		public List<ViewDrawing> DrawingGetFromExternalIDs(int drawingAreaID, List<string> externalIDs)
		{
			return project.Drawings.Where(d => externalIDs?.Contains(d.Drawing.ExternalID) == true).Select(d => d.View(BaseUrl())).ToList();
		}

		/// <summary>
		/// The model each of the building's models the asked drawings were cut from, with those drawings.
		/// </summary>
		public List<ViewBuildingModelDrawings> BuildingModelGetForDrawings(List<int> drawingIDs)
		{
			return project.Drawings.Where(d => d.FromModel && drawingIDs?.Contains(d.Drawing.ID) == true)
				.GroupBy(d => d.Building)
				.Select(g => new ViewBuildingModelDrawings { Model = g.Key.Model, DrawingIDs = g.Select(d => d.Drawing.ID).ToList() })
				.ToList();
		}

		/// <summary>
		/// The model the drawing was cut from; none for a drawing that was not.
		/// </summary>
		public ViewBuildingModel BuildingModelGetFromDrawing(int drawingID)
		{
			var drawing = Drawing(drawingID);
			return drawing.FromModel ? drawing.Building.Model : null;
		}

		#region Rooms

		public ResponseRoom RoomGetForLevel(int levelID)
		{
			var building = project.Buildings.FirstOrDefault(b => b.Level(levelID) != null)
				?? throw new CommandFailure(InvalidInput, "unknown level " + levelID);
			return Rooms(building, levelID, withParameters: false);
		}

		/// <summary>
		/// One response per level that holds rooms, with the rooms' parameters.
		/// </summary>
		public List<ResponseRoom> RoomGetForBuilding(int buildingBaseID)
		{
			var building = Building(buildingBaseID);
			return building.Levels.Where(l => building.Rooms.ContainsKey(l.ID)).Select(l => Rooms(building, l.ID, withParameters: true)).ToList();
		}

		public string RoomCacheTagGet(int buildingBaseID)
		{
			var building = Building(buildingBaseID);
			return "rooms-" + building.Building.BaseID + "-" + building.RoomChanges;
		}

		public ResponseRoom RoomGet(int buildingID, string roomUniqueID)
		{
			var building = Revision(buildingID);
			var room = building.Room(roomUniqueID) ?? throw new CommandFailure(InvalidInput, "unknown room " + roomUniqueID);
			return new ResponseRoom { Rooms = new List<ViewRoom> { room }, Room2Site = building.Room2Site };
		}

		static ResponseRoom Rooms(ServerBuilding building, int levelID, bool withParameters)
		{
			var rooms = building.Rooms.TryGetValue(levelID, out var list) ? list : new List<ViewRoom>();
			return new ResponseRoom
			{
				Rooms = rooms.Select(r => new ViewRoom
				{
					UniqueID = r.UniqueID,
					Name = r.Name,
					RoomNumber = r.RoomNumber,
					MinElevation = r.MinElevation,
					MaxElevation = r.MaxElevation,
					Triangles = r.Triangles,
					Parameters = withParameters ? r.Parameters : null,
				}).ToList(),
				Room2Site = building.Room2Site,
			};
		}

		#endregion

		#region 3D model

		/// <summary>
		/// The site's base filter of the 3D viewer; the seed's sites have none.
		/// </summary>
		public ViewElementFilter ElementFilterGetBase(int siteID)
		{
			CheckSite(siteID);
			return null;
		}

		/// <summary>
		/// The files of a building revision's 3D model, (file name, size in bytes).
		/// </summary>
		public List<ViewModelFile> ModelFilesGet(int buildingID)
		{
			var building = Revision(buildingID);
			return ModelFiles(building).Select(f => new ViewModelFile { FileName = f.Key, Size = f.Value.Length }).ToList();
		}

		public byte[] ModelFileGet(int buildingID, string fileName)
		{
			var building = Revision(buildingID);
			return ModelFiles(building).TryGetValue(fileName ?? "", out var data) ? data : throw new CommandFailure(InvalidInput, "no model file " + fileName);
		}

		static Dictionary<string, byte[]> ModelFiles(ServerBuilding building)
		{
			if (!building.Building.Contains3D)
				return new Dictionary<string, byte[]>();
			string F(double d) => d.ToString("R", CultureInfo.InvariantCulture);
			var index = new XElement("Elements", building.Elements.Select(e => new XElement("Element",
				new XAttribute("ID", e.ID), new XAttribute("UniqueID", e.UniqueID), new XAttribute("Name", e.Name), new XAttribute("Category", e.Category),
				new XAttribute("Hierarchy", building.Building.Name + "/" + e.Category),
				new XAttribute("CenterX", F(e.CenterX)), new XAttribute("CenterY", F(e.CenterY)), new XAttribute("CenterZ", F(e.CenterZ)),
				new XAttribute("SizeX", F(e.SizeX)), new XAttribute("SizeY", F(e.SizeY)), new XAttribute("SizeZ", F(e.SizeZ)), new XAttribute("Rotation", "0"),
				e.Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Key), new XAttribute("Value", p.Value))))));
			var nodes = new MemoryStream();
			using (var writer = new BinaryWriter(nodes, Encoding.UTF8, true))
			{
				foreach (var e in building.Elements)
				{
					writer.Write(e.ID);
					foreach (var v in new[] { e.CenterX - e.SizeX / 2, e.CenterY - e.SizeY / 2, e.CenterZ - e.SizeZ / 2, e.CenterX + e.SizeX / 2, e.CenterY + e.SizeY / 2, e.CenterZ + e.SizeZ / 2 })
						writer.Write((float)v);
				}
			}
			return new Dictionary<string, byte[]>
			{
				[NodeFileName] = nodes.ToArray(),
				[ElementIndexFileName] = Encoding.UTF8.GetBytes(index.ToString()),
			};
		}

		#endregion

		ServerBuilding Building(int buildingBaseID)
		{
			return project.Building(buildingBaseID) ?? throw new CommandFailure(InvalidInput, "unknown building " + buildingBaseID);
		}

		ServerBuilding Revision(int buildingID)
		{
			return project.BuildingRevision(buildingID) ?? throw new CommandFailure(InvalidInput, "unknown building revision " + buildingID);
		}

		/// <summary>
		/// A drawing of the site; a drawing of another project's site is refused.
		/// </summary>
		ServerDrawing Drawing(int drawingID)
		{
			var drawing = project.Drawing(drawingID);
			if (drawing != null)
				return drawing;
			if (Data.Projects.Any(p => p.Drawing(drawingID) != null))
				throw new CommandFailure(AccessViolation, "no access to drawing " + drawingID);
			throw new CommandFailure(InvalidInput, "unknown drawing " + drawingID);
		}
	}
}
