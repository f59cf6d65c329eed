// Stands in for the app's service (Field.Service.FieldServiceMobileClient's server): what the app asks about places:
// a drawing's markups and links, the map types and GIS layers, the tasks and checklists at a room, element or zone,
// the drawing sheet's bottom sheet counts, the QR landing pages of rooms, elements and zones, a drawing's QR check,
// a drawing's file and a building's saved 3D filters. Computed from the project's buildings and zones
// (ServerData.Locations.cs) and the tasks posted: a task is at a room or zone when its point on a drawing lies in it,
// at an element when it names the element; an element has files when its landing page lists some.
using System;
using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using Field.Service;

namespace FieldServer
{
	public partial class FieldService
	{
		/// <summary>
		/// School Extension shows the map and offers AR; a project with a building lets tasks be placed on its drawings.
		/// </summary>
		partial void SetLocationFlags(ProjectItem item)
		{
			item.MapEnabled = project.MapEnabled;
			item.HasTango = project.HasTango;
			item.EnableLocationPlacement = project.Buildings.Count > 0;
		}

		#region Drawings

		public ResponseListAPP_DrawingMarkup GetDrawingMarkupsByDrawingID(int drawingID)
		{
			return new ResponseListAPP_DrawingMarkup { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = Drawing(drawingID).Markups.ToList() };
		}

		/// <summary>
		/// The drawing's links to other drawings; each link's thumbnail is the linked drawing's tiles.
		/// </summary>
		public ResponseListAPP_DrawingLink GetDrawingLinks3(int drawingID, APP_FileStoreFolderTypeEnum type, int? listID)
		{
			var links = Drawing(drawingID).Links.Select(l => new APP_DrawingLink
			{
				U = l.U, V = l.V, W = l.W, H = l.H,
				LinkExternalID = l.LinkExternalID,
				DrawingID = l.DrawingID,
				BuildingID = l.BuildingID,
				Name = l.Name,
				Thumbnail = serviceBaseUrl() + project.Drawing(l.DrawingID)?.Path,
				DrawingName = l.DrawingName,
				DrawingExternalID = l.DrawingExternalID,
			}).ToList();
			return new ResponseListAPP_DrawingLink { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = links };
		}

		/// <summary>
		/// The latest revision of a file by its area file ID: the file a drawing was uploaded as, or a file-store file.
		/// </summary>
		public ResponseAPP_FileStoreFile GetLatestFilesByAreaFileID(APP_FileStoreFolderTypeEnum type, int areaFileIDs, int? listID)
		{
			var drawing = project.Drawings.FirstOrDefault(d => d.AreaFileID == areaFileIDs);
			var file = drawing == null ? project.Files.FirstOrDefault(f => f.ID == areaFileIDs && StoreFolders(type).Contains(f.Folder)) : null;
			if (drawing == null && file == null)
				throw new CommandFailure(InvalidInput, "unknown file " + areaFileIDs);
			return new ResponseAPP_FileStoreFile { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = drawing != null ? DrawingFile(drawing) : AppFile(file) };
		}

		APP_FileStoreFile DrawingFile(ServerDrawing drawing)
		{
			return new APP_FileStoreFile
			{
				AreaFileID = drawing.AreaFileID,
				AreaFileRevisionID = drawing.AreaFileRevisionID,
				Filename = drawing.Drawing.ExternalID + ".pdf",
				Caption = drawing.Drawing.Name,
				Detail = drawing.Building.Building.Name + " / " + drawing.Level.Name,
				ThumbnailURL = serviceBaseUrl() + drawing.Path + "/TileGroup0/0-0-0.jpg",
				Uploaded = project.Created,
				DrawingID = drawing.Drawing.ID,
				Version = 1,
				FolderType = APP_FileStoreFolderTypeEnum.Files,
				FolderPath = "Drawings",
			};
		}

		/// <summary>
		/// A drawing's QR code is a link naming the drawing's file revision (…?code=&lt;AreaFileRevisionID&gt;), on any
		/// project: whether it is the latest revision, and whether the user may open that project.
		/// </summary>
		public ResponseAPP_DrawingQRInfo GetQRDrawingInfo(string url)
		{
			var code = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).FirstOrDefault(p => p[0] == "code" && p.Length == 2)?[1] : null;
			var found = Data.Projects.SelectMany(p => p.Drawings).FirstOrDefault(d => code != null && d.AreaFileRevisionID.ToString() == code)
				?? throw new CommandFailure(InvalidInput, "not a drawing's code: " + url);
			var owner = found.Building.Project;
			var access = owner.Member(user) != null;
			return new ResponseAPP_DrawingQRInfo
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DrawingQRInfo
				{
					IsLatest = true,
					FileName = found.Drawing.ExternalID + ".pdf",
					LatestAreaFileRevisionID = access ? found.AreaFileRevisionID : 0,
					LatestDrawingID = access ? found.Drawing.ID : (int?)null,
					LatestUploadDate = owner.Created,
					ProjectID = owner.ID,
					HasProjectAccess = access,
				},
			};
		}

		ServerDrawing Drawing(int drawingID)
		{
			return project.Drawing(drawingID) ?? throw new CommandFailure(InvalidInput, "unknown drawing " + drawingID);
		}

		#endregion

		#region Maps

		public ResponseListAPP_CustomMapType GetCustomMapTypes()
		{
			return new ResponseListAPP_CustomMapType { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.CustomMapTypes.ToList() };
		}

		public ResponseListAPP_GisCompactItem GetGISCompactItems()
		{
			return new ResponseListAPP_GisCompactItem { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.GisItems.ToList() };
		}

		#endregion

		#region 3D filters

		/// <summary>
		/// The building's saved 3D filters the user sees: their own, the shared ones, those of the groups they are in
		/// (under each group) and those of the work packages of their role and the roles under it (under each).
		/// </summary>
		public ResponseAPP_ElementFilters GetElementFilters(int buildingBaseID)
		{
			var filters = Building(buildingBaseID).ElementFilters;
			List<APP_ElementFilter> Of(Func<ServerElementFilter, bool> which) => filters.Where(which).Select(f => new APP_ElementFilter
			{
				ID = f.ID,
				Filter = new Field.Service.ViewElementFilter { ID = f.ID, BaseBuildingID = buildingBaseID, Name = f.Name, Descriptor = f.Descriptor.ToString(System.Xml.Linq.SaveOptions.DisableFormatting), Revision = f.Revision },
			}).ToList();
			var groups = project.Groups.Where(g => g.Members.Contains(member) && filters.Any(f => f.Group == g));
			var workPackages = WorkPackages().Prepend(member.Role).Select(project.WorkPackageOf).Where(w => w != null && filters.Any(f => f.WorkPackage == w)).Distinct();
			return new ResponseAPP_ElementFilters
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ElementFilters
				{
					PersonalFilters = Of(f => f.Owner == user),
					GlobalFilters = Of(f => f.Shared),
					GroupFilters = groups.Select(g => new APP_GroupedElementFilter { ID = g.ID, Name = g.Name, Filters = Of(f => f.Group == g) }).ToList(),
					WorkPackageFilters = workPackages.Select(w => new APP_WorkPackageElementFilter { ID = w.ID, Name = w.Name, ActivityFilters = new List<APP_GroupedElementFilter>(), Filters = Of(f => f.WorkPackage == w) }).ToList(),
				},
			};
		}

		#endregion

		#region Registrations at a place

		/// <summary>
		/// The project's task filter views; the seed offers none (GetTaskFolders2 lists no custom filter folders).
		/// </summary>
		public ResponseListTaskCompactItem GetTaskCompactItemsByViewID(int viewID)
		{
			throw new CommandFailure(InvalidInput, "unknown view " + viewID);
		}

		public ResponseListTaskCompactItem GetTaskItemsForBuildingElement(string elementUniqueID, int buildingBaseID)
		{
			return TaskList(TasksAtElement(buildingBaseID, elementUniqueID));
		}

		public ResponseListTaskCompactItem GetTaskItemsForRoom2(string roomExternalID, int buildingBaseID)
		{
			return TaskList(TasksInRoom(buildingBaseID, roomExternalID));
		}

		public ResponseListTaskCompactItem GetTaskItemsForZone(string zoneName)
		{
			return TaskList(TasksInZone(zoneName));
		}

		// The server keeps no checklists yet, so none is at any place.
		public ResponseListChecklistCompactItem GetChecklistItemsForElement(string elementUniqueID, int buildingBaseID) => NoChecklists();

		public ResponseListChecklistCompactItem GetChecklistItemsForRoom2(string roomExternalID, int buildingBaseID) => NoChecklists();

		public ResponseListChecklistCompactItem GetChecklistItemsForZone(string zoneName) => NoChecklists();

		public ResponseListChecklistCompactItem GetChecklistItemsForViewID(int viewID)
		{
			throw new CommandFailure(InvalidInput, "unknown view " + viewID);
		}

		static ResponseListChecklistCompactItem NoChecklists()
		{
			return new ResponseListChecklistCompactItem { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new List<ChecklistCompactItem>() };
		}

		public ResponseAPP_DrawingBottomSheetItemDetails GetBottomSheetDetailsForRoom(int buildingID, string roomExternalID, int buildingBaseID, string roomDisplayName, string roomNumber, string roomName)
		{
			var room = Room(buildingBaseID, roomExternalID);
			return new ResponseAPP_DrawingBottomSheetItemDetails
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_DrawingBottomSheetItemDetails { TasksCount = TasksInRoom(buildingBaseID, roomExternalID).Count(), PropertiesCount = room.Parameters?.Count ?? 0 },
			};
		}

		public ResponseListAPP_DrawingBottomSheetItemDetails GetBottomSheetDetailsForZones(List<string> zoneNames)
		{
			return new ResponseListAPP_DrawingBottomSheetItemDetails
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = (zoneNames ?? new List<string>()).Where(n => project.Zones.Any(z => z.Name == n))
					.Select(n => new APP_DrawingBottomSheetItemDetails { ZoneName = n, TasksCount = TasksInZone(n).Count() }).ToList(),
			};
		}

		#endregion

		#region Landing pages

		public ResponseAPP_LandingData GetRoomLandingDataQR(int buildingBaseID, string roomExternalID)
		{
			var building = Building(buildingBaseID);
			var room = Room(buildingBaseID, roomExternalID);
			var level = building.Levels.First(l => building.Rooms.TryGetValue(l.ID, out var rooms) && rooms.Contains(room));
			var drawing = building.Drawings.FirstOrDefault(d => d.Level == level);
			var (minX, minY, maxX, maxY) = PlanGeometry.Bounds(room);
			var location = ViewLocation(drawing, (minX + maxX) / 2, (minY + maxY) / 2);
			location.RoomExternalID = room.UniqueID;
			location.RoomName = room.Name;
			var properties = new List<APP_PropertyGroupKeyValue>
			{
				new APP_PropertyGroupKeyValue { Key = "Number", Value = room.RoomNumber },
				new APP_PropertyGroupKeyValue { Key = "Name", Value = room.Name },
			};
			properties.AddRange((room.Parameters ?? new List<ViewElementParameter>()).Select(p => new APP_PropertyGroupKeyValue { Key = p.Name, Value = p.Value }));
			var data = LandingData(properties, location, TasksInRoom(buildingBaseID, roomExternalID));
			(data.ZoomBoundingBoxMinX, data.ZoomBoundingBoxMinY, data.ZoomBoundingBoxMaxX, data.ZoomBoundingBoxMaxY) = (minX, minY, maxX, maxY);
			return new ResponseAPP_LandingData { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = data };
		}

		/// <summary>
		/// An element of the building's 3D model: its properties and where it is, on the drawing cut from the model at
		/// its level.
		/// </summary>
		public ResponseAPP_LandingData GetBuildingElementLandingDataQR(int buildingBaseID, string elementUniqueID)
		{
			var building = Building(buildingBaseID);
			var element = building.Element(elementUniqueID) ?? throw new CommandFailure(InvalidInput, "unknown element " + elementUniqueID);
			var level = building.Levels.Where(l => (l.Elevation ?? 0) <= element.CenterY).OrderByDescending(l => l.Elevation).FirstOrDefault();
			var drawing = building.Drawings.FirstOrDefault(d => d.Level == level && d.FromModel);
			var location = ViewLocation(drawing, element.CenterX, -element.CenterZ);
			location.LocationTypeID = (int)APP_TaskLocationType.E_2D3D;
			(location.View3X, location.View3Y, location.View3Z) = (element.CenterX, element.CenterY, element.CenterZ);
			location.ViewBIMElements = new List<ViewBIMElement> { new ViewBIMElement { ElementID = element.ID, ElementUniqueID = element.UniqueID, ElementName = element.Name, ElementCategory = element.Category } };
			var properties = new List<APP_PropertyGroupKeyValue>
			{
				new APP_PropertyGroupKeyValue { Key = "Name", Value = element.Name },
				new APP_PropertyGroupKeyValue { Key = "Category", Value = element.Category },
			};
			properties.AddRange(element.Properties.Select(p => new APP_PropertyGroupKeyValue { Key = p.Key, Value = p.Value }));
			return new ResponseAPP_LandingData { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = LandingData(properties, location, TasksAtElement(buildingBaseID, elementUniqueID)) };
		}

		/// <summary>
		/// Whether the element's landing data lists files (the 3D view's callout shows its folder icon then).
		/// </summary>
		public ResponseConditionalFolderImageTuple GetBuildingElementLandingDataContainsFiles(int buildingBaseID, string elementUniqueID)
		{
			var data = GetBuildingElementLandingDataQR(buildingBaseID, elementUniqueID).Value;
			var element = data.Location2.ViewBIMElements.Single();
			return new ResponseConditionalFolderImageTuple { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new ConditionalFolderImageTuple { ElementUniqueID = element.ElementUniqueID, ContainsFiles = data.Files.Any() } };
		}

		public ResponseAPP_LandingData GetZoneLandingData(string zoneName)
		{
			var zone = project.Zones.FirstOrDefault(z => z.Name == zoneName) ?? throw new CommandFailure(InvalidInput, "unknown zone " + zoneName);
			var layer = project.ZoneLayers.First(l => l.Zones.Contains(zone));
			var drawing = project.Drawings.FirstOrDefault(d => d.Drawing.ExternalID == zone.DrawingExternalID);
			var xs = zone.MapZoneMesh.Positions.Where((p, i) => i % 2 == 0).ToList();
			var ys = zone.MapZoneMesh.Positions.Where((p, i) => i % 2 == 1).ToList();
			var location = ViewLocation(drawing, (xs.Min() + xs.Max()) / 2, (ys.Min() + ys.Max()) / 2);
			location.ZoneName = zone.Name;
			var properties = new List<APP_PropertyGroupKeyValue>
			{
				new APP_PropertyGroupKeyValue { Key = "Name", Value = zone.Name },
				new APP_PropertyGroupKeyValue { Key = "Zone layer", Value = layer.Name },
			};
			var data = LandingData(properties, location, TasksInZone(zoneName));
			(data.ZoomBoundingBoxMinX, data.ZoomBoundingBoxMinY, data.ZoomBoundingBoxMaxX, data.ZoomBoundingBoxMaxY) = (xs.Min(), ys.Min(), xs.Max(), ys.Max());
			return new ResponseAPP_LandingData { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = data };
		}

		static APP_LandingData LandingData(List<APP_PropertyGroupKeyValue> properties, APP_ViewLocation location, IEnumerable<ServerTask> tasks)
		{
			return new APP_LandingData
			{
				ControlPlans = new List<APP_ControlPlan>(),
				ControlPlanItemIDs = new List<ControlPlanItemIDsTuple>(),
				Files = new List<APP_FileStoreFile>(),
				Properties = new List<APP_PropertyGroup> { new APP_PropertyGroup { Name = "Properties", Properties = properties } },
				TaskCount = tasks.Count(),
				Location2 = location,
			};
		}

		/// <summary>A point on a drawing (none when there is no drawing).</summary>
		static APP_ViewLocation ViewLocation(ServerDrawing drawing, double u, double v)
		{
			return new APP_ViewLocation
			{
				LocationTypeID = (int)APP_TaskLocationType.E_2D,
				DrawingID = drawing?.Drawing.ID,
				DrawingExternalID = drawing?.Drawing.ExternalID,
				DrawingName = drawing?.Drawing.Name,
				BuildingName = drawing?.Building.Building.Name,
				BuildingBaseID = drawing?.Building.Building.BaseID ?? 0,
				BuildingID = drawing?.Building.Building.ID ?? 0,
				LevelExternalID = drawing?.Level.ExternalID,
				LevelName = drawing?.Level.Name,
				MapU = drawing == null ? (double?)null : u,
				MapV = drawing == null ? (double?)null : v,
				ViewBIMElements = new List<ViewBIMElement>(),
				PeeledUniqueIDs = new List<string>(),
			};
		}

		#endregion

		#region Task locations

		/// <summary>
		/// A task's (first) location as lists show it; its room and zones are those its point on a drawing lies in,
		/// unless the app named the room.
		/// </summary>
		LocationCompactItem CompactLocation(List<APP_PostLocation> locations)
		{
			var l = locations?.FirstOrDefault();
			if (l == null)
				return new LocationCompactItem { Zones = new List<string>() };
			var drawing = project.Drawings.FirstOrDefault(d => d.Drawing.ExternalID == l.DrawingExternalID) ?? project.Drawing(l.DrawingID);
			return new LocationCompactItem
			{
				LocationTypeID = l.LocationType,
				DrawingExternalID = l.DrawingExternalID,
				LevelExternalID = l.LevelExternalID,
				View2U = l.MapU,
				View2V = l.MapV,
				View3X = l.WorldX ?? 0,
				View3Y = l.WorldY ?? 0,
				View3Z = l.WorldZ ?? 0,
				Target3X = l.TargetX,
				Target3Y = l.TargetY,
				Target3Z = l.TargetZ,
				Latitude = l.Latitude,
				Longitude = l.Longitude,
				Zones = drawing == null ? new List<string>() : PlanGeometry.ZonesAt(project, drawing, l.MapU, l.MapV).Select(z => z.Name).ToList(),
				BuildingBaseID = l.BuildingBaseID != 0 ? l.BuildingBaseID : drawing?.Building.Building.BaseID ?? 0,
				RoomExternalID = !string.IsNullOrEmpty(l.RoomExternalID) ? l.RoomExternalID : drawing == null ? null : PlanGeometry.RoomsAt(drawing, l.MapU, l.MapV).FirstOrDefault()?.UniqueID,
				ElementUniqueID = l.BIMElements?.FirstOrDefault()?.ElementUniqueID,
			};
		}

		IEnumerable<ServerTask> TasksInRoom(int buildingBaseID, string roomExternalID)
		{
			return VisibleTasks().Where(t => CompactLocation(t.Locations) is var l && l.BuildingBaseID == buildingBaseID && l.RoomExternalID == roomExternalID);
		}

		IEnumerable<ServerTask> TasksInZone(string zoneName)
		{
			return VisibleTasks().Where(t => CompactLocation(t.Locations).Zones.Contains(zoneName));
		}

		IEnumerable<ServerTask> TasksAtElement(int buildingBaseID, string elementUniqueID)
		{
			return VisibleTasks().Where(t => t.Locations?.Any(l => l.BIMElements?.Any(e => e.ElementUniqueID == elementUniqueID) == true
				&& (l.BuildingBaseID == 0 || l.BuildingBaseID == buildingBaseID)) == true);
		}

		ServerBuilding Building(int buildingBaseID)
		{
			return project.Building(buildingBaseID) ?? throw new CommandFailure(InvalidInput, "unknown building " + buildingBaseID);
		}

		ViewRoom Room(int buildingBaseID, string roomExternalID)
		{
			return Building(buildingBaseID).Room(roomExternalID) ?? throw new CommandFailure(InvalidInput, "unknown room " + roomExternalID);
		}

		#endregion
	}
}
