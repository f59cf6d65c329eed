/*
 * Holds one location selection in the Field app: a building, drawing, level, room and element,
 * plus the map, world and target positions. It also resolves those IDs into cached objects. The
 * From and Create factories build a selection from IDs, project settings, stored post or view
 * locations, or a file, and most of them go through the private constructor into Update, which
 * reads ProjectCache.Instance.Bim. Clone copies a selection, and the Get…ForRegistration methods
 * start from a clone to make variants with a different LocationType and some fields cleared. The
 * project cache must be loaded before the factories run, or lookups come back empty and IsValid
 * can reject the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using BimServer.Shared;
using BimServer.Shared.Lucene.Model;
using static BimServer.Shared.Lucene.ViewElementUI;
using Common.Interfaces;
using Common.Models;
using Common.Utilities;
using Common.Utilities.Snapping;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using RalsaRo.Util;
using Field.Caching;
using Field.Controls;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Xamarin.Forms;
using BimSelectionBase = Common.Models.BimSelectionBase;
using KeyValue = BimServer.Shared.Lucene.ViewElementUI.KeyValue;

namespace Field.Models
{
	public class BimSelection : BimSelectionBase
	{
		/// <summary>
		/// Built by Update or Clone from Drawing, or from Level when there is no drawing; Mapping,
		/// IsDrawingMapped and CanMeasure all read through it.
		/// </summary>
		public BimDrawing BimDrawing
		{
			get;
			set;
		}

		/// <summary>
		/// Loaded from the cache only when Update gets a building ID; Building, GisTransform and
		/// the level lookups all read through it and give null while it is null.
		/// </summary>
		public BuildingData BuildingData
		{
			get;
			set;
		}

		public override ViewBuilding Building => this.BuildingData?.Building;

		public override Mapping2D3D Mapping => this.BimDrawing?.Drawing2SiteMapping;

		/// <summary>
		/// True when the drawing has a drawing-to-site transform or a scale; otherwise it depends
		/// on the level being placed. With an unmapped drawing whose Scale is null and no Level,
		/// the result is false.
		/// </summary>
		public bool CanMeasure
		{
			get
			{
				if (!this.IsDrawingMapped)
				{
					BimDrawing bimDrawing = this.BimDrawing;
					if ((object) bimDrawing == null || !bimDrawing.Scale.HasValue)
					{
						ViewLevel level = base.Level;
						if ((object) level == null)
						{
							return false;
						}

						return level.IsPlaced();
					}
				}

				return true;
			}
		}

		/// <summary>
		/// True for a non-map selection that has a drawing but no building data, or for any
		/// selection built from a file store file.
		/// </summary>
		public bool IsSeparate
		{
			get { return (this.LocationType != LocationType.Map && this.BuildingData == null && this.BimDrawing != null) || this.FileStoreFile != null; }
		}

		/// <summary>
		/// Picks the first position that is present; see GetPosition for the order.
		/// </summary>
		public Double2? Target2D
		{
			get { return this.GetPosition(); }
		}

		/// <summary>
		/// Passes when no drawing or level ID was asked for, or when one of them resolved into a
		/// BimDrawing; the factories return null when an ID was given but nothing was found in the
		/// cache.
		/// </summary>
		private bool IsValid
		{
			get { return string.IsNullOrEmpty(base.DrawingExternalID) && string.IsNullOrEmpty(base.LevelExternalID) || this.BimDrawing != null; }
		}

		/// <summary>
		/// True only when the drawing geometry carries a drawing-to-site transform; it is false
		/// while BimDrawing is null.
		/// </summary>
		public bool IsDrawingMapped
		{
			get
			{
				return (object) this.BimDrawing?.Geometry?.Drawing2Site != null;
			}
		}

		/// <summary>
		/// True when Update found no drawing but did find a level, which is the case where
		/// BimDrawing is built from the level.
		/// </summary>
		public bool IsLevelCut
		{
			get { return (object) base.Drawing == null && (object) base.Level != null; }
		}

		public APP_FileStoreFile FileStoreFile
		{
			get;
			set;
		}

		/// <summary>
		/// Set only inside this assembly; Clone shares the same instance rather than copying it.
		/// </summary>
		public InfrastructureHeightMap HeightMap
		{
			get;
			internal set;
		}

		public GisTransformHelper GisTransform
		{
			get { return this.BuildingData?.GetGisTransform(); }
		}

		public Double2? LatitudeLongitude
		{
			get;
			set;
		}

		public int? Asset2DID
		{
			get;
			set;
		}

		public BimServer.Shared.DrawingGridCell.Grid2? GridLinesGrid2
		{
			get;
			set;
		}

		public string GridLineCellName
		{
			get;
			set;
		}

		public SnapLookup SnapLookup
		{
			get;
			set;
		}

		public MapTypeItem SelectedMapTypeItem
		{
			get;
			set;
		}

		public List<GisGroupData> SelectedGisGroups
		{
			get;
			set;
		}

		public List<int> LimitZoneIDs
		{
			get;
			set;
		}

		public List<KeyValue> ZoneProperties
		{
			get;
			set;
		}

		public List<KeyValue> RoomProperties
		{
			get;
			set;
		}

		/// <summary>
		/// Used by object initializers for map and file selections; it skips cache resolution, so
		/// BimDrawing and BuildingData stay null.
		/// </summary>
		private BimSelection()
		{
		}

		private BimSelection(int? buildingBaseID, string drawingExternalID, string levelExternalID)
		{
			this.Update(buildingBaseID, drawingExternalID, levelExternalID);
		}

		/// <summary>
		/// A map selection gives a single "On map" span and ignores the separator. Otherwise the
		/// building, drawing, room, element and grid cell names that are not blank are added in
		/// that order, and every span after the first is prefixed with the separator. For example,
		/// building "A" and drawing "L1" give "A" and "\nL1", which show on two lines. With no
		/// names the result is an empty FormattedString.
		/// </summary>
		public override FormattedString ToLocationTextFormatted(string separator = "\n")
		{
			FormattedString result = new FormattedString();
			if (this.LocationType == LocationType.Map)
			{
				result.Spans.Add(new Span {Text = "On map", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), ForegroundColor = CalbedexColors.Gray});
				return result;
			}

			if (!string.IsNullOrWhiteSpace(this.Building?.Name))
				result.Spans.Add(new Span {Text = this.Building?.Name, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), ForegroundColor = CalbedexColors.Gray});
			if (!string.IsNullOrWhiteSpace(this.BimDrawing?.Name))
				result.Spans.Add(new Span {Text = this.BimDrawing?.Name, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), ForegroundColor = CalbedexColors.Gray});
			if (!string.IsNullOrWhiteSpace(base.Room?.Name))
				result.Spans.Add(new Span {Text = base.Room.Name, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), ForegroundColor = CalbedexColors.Gray});
			if (!string.IsNullOrWhiteSpace(base.ElementName))
				result.Spans.Add(new Span {Text = base.ElementName, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), ForegroundColor = CalbedexColors.Gray});

			string gridLineCellName = this.GridLineCellName;
			if (!string.IsNullOrWhiteSpace(gridLineCellName))
				result.Spans.Add(new Span {Text = gridLineCellName, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), ForegroundColor = CalbedexColors.Gray});

			for (int i = 0; i < result.Spans.Count; i++)
			{
				if (i > 0)
				{
					result.Spans[i].Text = separator + result.Spans[i].Text;
				}
			}

			return result;
		}

		/// <summary>
		/// Order matters: BuildingData is loaded first because the level lookups go through it,
		/// then the drawing, then the level, then BimDrawing and its hierarchy path. A null
		/// building ID keeps the current BuildingData. When neither a drawing nor a level resolves,
		/// BimDrawing keeps its earlier value.
		/// </summary>
		protected override void Update(int? buildingBaseID, string drawingExternalID, string levelExternalID)
		{
			if (buildingBaseID.HasValue)
			{
				this.BuildingData = ProjectCache.Instance.Bim.GetBuildingData(buildingBaseID.Value);
			}

			base.Drawing = ProjectCache.Instance.Bim.GetDrawing(drawingExternalID);

			// Falls back to the newest drawing for the level only when both IDs were given, so an
			// ID that is no longer in the cache can still open the same level.
			if (base.Drawing == null && !string.IsNullOrEmpty(drawingExternalID) && !string.IsNullOrEmpty(levelExternalID))
			{
				base.Drawing = ProjectCache.Instance.Bim.GetLatestMatchingDrawing(buildingBaseID, levelExternalID);
			}

			if (!string.IsNullOrEmpty(levelExternalID))
			{
				// A level ID with no BuildingData sets Level to null, and the drawing's own level
				// is not tried.
				base.Level = this.BuildingData?.GetLevel(levelExternalID);
			}

			// If no level combined with drawing, use drawings level
			else if (!string.IsNullOrEmpty(base.Drawing?.LevelExternalID))
			{
				base.Level = this.BuildingData?.GetLevel(base.Drawing.LevelExternalID);
			}

			if ((object) base.Drawing != null)
			{
				this.BimDrawing = new BimDrawing(base.Drawing);
			}
			else if ((object) base.Level != null) // Fallback to level
			{
				this.BimDrawing = new BimDrawing(base.Level);
			}

			// The path lookup needs a positive BuildingBaseID from the base class and the resolved
			// BimDrawing's PrefixedID.
			if (this.BimDrawing != null && base.BuildingBaseID > 0)
			{
				this.DrawingHierarchyPath = ProjectCache.Instance.Bim.GetDrawingPath(base.BuildingBaseID, this.BimDrawing.PrefixedID);
			}

			// Fallback for mapped 3D physical sites where clicking in the AR/ What you see mode
			// will produce a 2d walk location (with a world position). It needs to pass the level property.
			// (and clicking in map mode has no level)
			if ((object) base.Level == null && this.Building?.ConstructionType == BuildingConstructionTypeEnum.Complex && this.IsDrawingMapped)
			{
				base.Level = this.BuildingData?.Levels?.FirstOrDefault();
			}
		}

		/// <summary>
		/// Reloads the building, drawing and level from the cache by the IDs the selection holds,
		/// so a drawing that changed or went away shows after a refresh.
		/// </summary>
		public void Update()
		{
			// A BuildingBaseID of zero or less is passed as null, so the current BuildingData is
			// kept instead of being looked up by an invalid ID.
			this.Update(base.BuildingBaseID > 0 ? base.BuildingBaseID : (int?)null, base.DrawingExternalID, base.LevelExternalID);
		}

		/// <summary>
		/// Acts only when ViewportMinU has a value, and it then reads the other three bounds with
		/// .Value, so they must be set together. The zoom box is set to the same viewport.
		/// </summary>
		public void Update(APP_DrawingLink link)
		{
			if (link != null)
			{
				if (link.ViewportMinU != null)
				{
					this.ViewportMin = new Double2(link.ViewportMinU.Value, link.ViewportMinV.Value);
					this.ViewportMax = new Double2(link.ViewportMaxU.Value, link.ViewportMaxV.Value);
					this.ZoomBoundingBoxMin = this.ViewportMin;
					this.ZoomBoundingBoxMax = this.ViewportMax;
				}
			}
		}

		public void Update(List<GisGroupData> gisGroups)
		{
			// A null list becomes an empty one, so readers need no null check.
			this.SelectedGisGroups = gisGroups ?? new List<GisGroupData>();
		}

		/// <summary>
		/// Zones gets the names in SortZones order. ZoneProperties comes from the first sorted zone
		/// only, and it is null when the sorted list is null or empty.
		/// </summary>
		public void Update(List<APP_Zone> zones)
		{
			List<APP_Zone> sortedZones = zones.SortZones();
			this.Zones = sortedZones?.Select(z => z.Name).ToList() ?? new List<string>();
			this.ZoneProperties = sortedZones?.FirstOrDefault()?.ZoneProperties.Select(x => new KeyValue {Key = x.Key, Value = x.Value}).ToList();
		}

		/// <summary>
		/// Replaces the room and refreshes RoomProperties from the cache; a null room gives an
		/// empty property list.
		/// </summary>
		public void Update(LuceneRoom room)
		{
			base.Room = room;
			this.RoomProperties = this.GetRoomProperties(room);
		}

		/// <summary>
		/// Looks the full room up again by BuildingBaseID and UniqueID, because callers such as
		/// From(APP_PostLocation) pass a room that carries only its ID. It returns an empty list
		/// when the room is null or the lookup finds nothing.
		/// </summary>
		public List<KeyValue> GetRoomProperties(LuceneRoom room)
		{
			var properties = new List<KeyValue>();
			if (room == null)
				return properties;
			
			var luceneRoom = RoomUtilities.GetLuceneRoom(base.BuildingBaseID, room.UniqueID);
			if (luceneRoom == null)
				return properties;

			properties = RoomUtilities.GetAllPropertiesForRoom(luceneRoom, true, false)
				.Select(this.ToKeyValue)
				.ToList();

			return properties;
		}

		private KeyValue ToKeyValue(KeyValuePair<string, string> keyValuePair)
		{
			return new KeyValue {Key = keyValuePair.Key, Value = keyValuePair.Value};
		}

		/// <summary>
		/// Projects the 3D point to 2D through Mapping; with no point or no mapping the position is
		/// null, which clears the cell name.
		/// </summary>
		public void UpdateGridCellName(Double3? targetPosition)
		{
			UpdateGridCellName(targetPosition.HasValue ? this.Mapping?.To2D(targetPosition.Value) : (Double2?) null);
		}

		public void UpdateGridCellName(Double2? mapPosition)
		{
			// Null when the grid or the position is missing; otherwise whatever
			// TryGetCellNameFromPoint returns for that point.
			GridLineCellName = GridLinesGrid2.HasValue && mapPosition.HasValue ? DrawingGridCell.TryGetCellNameFromPoint(GridLinesGrid2.Value, mapPosition.Value) : null;
		}

		/// <summary>
		/// Makes a floor map variant: it clears the 3D view data (directions, field of view, cube
		/// screenshot, target, peeled elements), the element and its properties, TwinBIM and
		/// Asset2DID. MapPosition, WorldPosition, room and zones are kept.
		/// </summary>
		public BimSelection Get2DBimSelectionForRegistration()
		{
			var selection = this.Clone();
			selection.LocationType = LocationType.FloorMap;
			selection.CameraDirection = null;
			selection.ClickDirection = null;
			selection.CubeViewScreenshotBytes = null;
			selection.ElementID = 0;
			selection.ElementName = null;
			selection.ElementUniqueID = null;
			selection.FieldOfViewY = null;
			selection.PeeledColors = null;
			selection.PeeledUniqueIDs = null;
			selection.TargetPosition = null;
			selection.ElementProperties = null;
			selection.TwinBIM = false;
			selection.Asset2DID = null;
			return selection;
		}

		/// <summary>
		/// Keeps all the 3D view data and only sets AR with TwinBIM off; it differs from
		/// GetARBimSelectionForRegistration only in that flag.
		/// </summary>
		public BimSelection Get3DBimSelectionForRegistration()
		{
			var selection = this.Clone();
			selection.LocationType = LocationType.AR;
			selection.TwinBIM = false;
			selection.Asset2DID = null;
			return selection;
		}

		/// <summary>
		/// Same as the 3D variant but with TwinBIM set to true.
		/// </summary>
		public BimSelection GetARBimSelectionForRegistration()
		{
			var selection = this.Clone();
			selection.LocationType = LocationType.AR;
			selection.TwinBIM = true;
			selection.Asset2DID = null;
			return selection;
		}

		/// <summary>
		/// Unlike the other variants, this keeps Asset2DID and all the element and 3D data,
		/// changing only the type and TwinBIM.
		/// </summary>
		public BimSelection GetSiteWalkBimSelectionForRegistration()
		{
			var bs = this.Clone();
			bs.TwinBIM = false;
			bs.LocationType = LocationType.FloorMap;
			return bs;
		}

		/// <summary>
		/// Switches to Map and clears TwinBIM and Asset2DID, leaving the building, drawing and
		/// positions in place.
		/// </summary>
		public BimSelection GetMapBimSelectionForRegistration()
		{
			var selection = this.Clone();
			selection.TwinBIM = false;
			selection.LocationType = LocationType.Map;
			selection.Asset2DID = null;
			return selection;
		}

		/// <summary>
		/// Uses the private constructor, so no cache lookups run. DrawingHierarchyPath,
		/// PeeledUniqueIDs, PeeledColors, ElementProperties and Zones are copied with ToList, so
		/// changing them on the clone leaves the original alone. BuildingData, HeightMap,
		/// SnapLookup, LimitZoneIDs, ZoneProperties, RoomProperties and the screenshot arrays are
		/// shared references.
		/// </summary>
		public BimSelection Clone()
		{
			var result = new BimSelection
			{
				BuildingData = this.BuildingData,
				Center = base.Center,
				ZoomLevel = base.ZoomLevel,
				MapPosition = base.MapPosition,
				WorldPosition = base.WorldPosition,
				TargetPosition = base.TargetPosition,
				ClickDirection = base.ClickDirection,
				CameraDirection = base.CameraDirection,
				FieldOfViewY = base.FieldOfViewY,
				Drawing = base.Drawing,
				Level = base.Level,
				LocationType = base.LocationType,
				DrawingHierarchyPath = this.DrawingHierarchyPath?.ToList(),
				Room = base.Room,
				PeeledUniqueIDs = base.PeeledUniqueIDs?.ToList(),
				PeeledColors = base.PeeledColors?.ToList(),
				ZoomBoundingBoxMin = this.ZoomBoundingBoxMin,
				ZoomBoundingBoxMax = this.ZoomBoundingBoxMax,
				ElementUniqueID = base.ElementUniqueID,
				ElementID = base.ElementID,
				ElementName = base.ElementName,
				CubeViewScreenshotBytes = base.CubeViewScreenshotBytes,
				TileViewScreenshotBytes = base.TileViewScreenshotBytes,
				ElementProperties = base.ElementProperties?.ToList(),
				LatitudeLongitude = this.LatitudeLongitude,
				HeightMap = this.HeightMap,
				TwinBIM = base.TwinBIM,
				Zones = base.Zones?.ToList(),
				Asset2DID = this.Asset2DID,
				GridLinesGrid2 = this.GridLinesGrid2,
				GridLineCellName = this.GridLineCellName,
				FileStoreFile = this.FileStoreFile,
				SnapLookup = this.SnapLookup,
				SelectedMapTypeItem = this.SelectedMapTypeItem,
				LimitZoneIDs = this.LimitZoneIDs,
				ZoneProperties = this.ZoneProperties,
				RoomProperties = this.RoomProperties
			};

			// Builds a new BimDrawing with the same drawing-then-level rule as Update, so the
			// clone does not share the original's instance.
			if ((object) base.Drawing != null)
			{
				result.BimDrawing = new BimDrawing(base.Drawing);
			}
			else if ((object) base.Level != null)
			{
				result.BimDrawing = new BimDrawing(base.Level);
			}

			return result;
		}


		public static BimSelection From(int buildingBaseID, string drawingExternalID, string levelExternalID)
		{
			return new BimSelection(buildingBaseID, drawingExternalID, levelExternalID);
		}


		public static BimSelection From(int buildingBaseID, ViewLevel level)
		{
			// The level must not be null because its ExternalID is read here.
			return new BimSelection(buildingBaseID, null, level.ExternalID);
		}

		public static BimSelection From(int buildingBaseID)
		{
			// With no drawing or level ID, BimDrawing stays null, so the complex-building level
			// fallback in Update does not apply either.
			return new BimSelection(buildingBaseID, null, null);
		}

		public static BimSelection From(ViewDrawing drawing)
		{
			// The building ID comes from the cache entry for the drawing; if none is found,
			// BuildingData is not loaded and Level stays null.
			return new BimSelection(ProjectCache.Instance.Bim.GetBuildingData(drawing)?.Building?.BaseID, drawing.ExternalID, null);
		}

		public static BimSelection From(ProjectSettings settings)
		{
			// Uses the drawing settings unless ShowMap is set, in which case the settings' map
			// type name picks the map.
			if (!settings.ShowMap)
				return FromDrawingSettings(settings);

			return CreateMap(settings.MapTypeMatchName);
		}

		/// <summary>
		/// For a sold unit project, the sold unit zones are used only when they name a single level
		/// and a single drawing; the building comes from the first zone. For example, two zones on
		/// the same level and drawing select that drawing, while zones on two levels fall back to
		/// the settings. The result is null when the settings lack a building or both IDs, or when
		/// IsValid fails.
		/// </summary>
		public static BimSelection FromDrawingSettings(ProjectSettings settings)
		{
			BimSelection bimSelection = null;
			if ((UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject ?? false))
			{
				List<APP_Zone> soldUnitZones = ProjectCache.Instance.ProjectConfiguration.GetSoldUnitZoneAreas();
				if (soldUnitZones != null && soldUnitZones.Any())
				{
					var buildingBaseID = soldUnitZones.FirstOrDefault()?.BuildingBaseID ?? 0;
					var levelExternalIDs = soldUnitZones.Select(z => z.LevelExternalID).Distinct().ToList();
					var drawingExternalIDs = soldUnitZones.Select(z => z.DrawingExternalID).Distinct().ToList();
					if (buildingBaseID > 0 && levelExternalIDs.Count == 1 && drawingExternalIDs.Count == 1)
					{
						bimSelection = new BimSelection(buildingBaseID, drawingExternalIDs[0], levelExternalIDs[0]);
					}
				}
			}

			if (bimSelection == null)
			{
				if (settings.BuildingBaseID == 0 || (string.IsNullOrEmpty(settings.DrawingExternalID) && string.IsNullOrEmpty(settings.LevelExternalID)))
					return null;

				bimSelection = new BimSelection(settings.BuildingBaseID, settings.DrawingExternalID, settings.LevelExternalID);
			}

			if (!bimSelection.IsValid)
				return null;
			return bimSelection;
		}

		public static BimSelection From(APP_PostLocation location)
		{
			if (location == null)
				return null;

			// The room is created with only its unique ID, and the cube screenshot is taken from
			// the first Location3D image.
			var bs = new BimSelection(location.BuildingBaseID, location.DrawingExternalID, location.LevelExternalID)
			{
				MapPosition = location.GetMap(),
				ZoomLevel = location.ZoomLevel,
				Room = new LuceneRoom {UniqueID = location.RoomExternalID},
				LocationType = location.GetLocationType(),
				ClickDirection = location.GetClickDirection(),
				CameraDirection = location.GetCameraDirection(),
				ElementUniqueID = GetElementUniqueID(location),
				Asset2DID = location.CloneFromAsset2DID,
				PeeledUniqueIDs = location.PeeledUniqueIDs?.ToList(),
				WorldPosition = location.GetWorldPosition(),
				TargetPosition = location.GetTarget(),
				CubeViewScreenshotBytes = location.Images?.FirstOrDefault(image => image.Type == LocationImageTypeEnum.Location3D)?.Data,
				LatitudeLongitude = location.GetLatitudeLongitude(),
				GridLineCellName = location.GridIntersection
			};

			// Center is set after construction because GetCenter needs the Mapping of the drawing
			// Update resolved.
			bs.Center = location.GetCenter(bs.Mapping);
			if (!bs.IsValid)
				return null;

			return bs;
		}


		public static BimSelection From(APP_ViewLocation location)
		{
			if (location == null)
				return null;

			BimSelection bs = null;
			var locationType = location.GetLocationType();
			// A map location starts from CreateMap's default zoom and center and replaces them
			// only when the stored zoom is not zero or a center is found.
			if (locationType == LocationType.Map)
			{
				bs = CreateMap();
				if (location.ZoomLevel != 0)
					bs.ZoomLevel = location.ZoomLevel;
				var center = location.GetCenter(bs.Mapping);
				if (center != null)
					bs.Center = center;
			}
			else
			{
				// The element ID, unique ID and name all come from the first stored BIM element;
				// with none, ElementID is 0 and the others are null.
				bs = new BimSelection(location.BuildingBaseID, location.DrawingExternalID, location.LevelExternalID)
				{
					ZoomLevel = location.ZoomLevel,
					Room = new LuceneRoom {Name = location.RoomName, UniqueID = location.RoomExternalID},
					ElementID = location.ViewBIMElements?.FirstOrDefault()?.ElementID ?? 0,
					ElementUniqueID = location.ViewBIMElements?.FirstOrDefault()?.ElementUniqueID,
					ElementName = location.ViewBIMElements?.FirstOrDefault()?.ElementName
				};
				bs.Center = location.GetCenter(bs.Mapping);
			}

			// These assignments run for both branches, so LocationType and the positions stored in
			// the location replace what the map or drawing branch set.
			bs.MapPosition = location.GetMap();
			bs.LocationType = locationType;
			bs.ClickDirection = location.GetClickDirection();
			bs.CameraDirection = location.GetCameraDirection();
			bs.CameraDirection = location.GetCameraDirection();
			bs.PeeledUniqueIDs = location.PeeledUniqueIDs?.ToList();
			bs.WorldPosition = location.GetWorldPosition();
			bs.TargetPosition = location.GetTarget();
			bs.LatitudeLongitude = location.GetLatitudeLongitude();
			bs.GridLineCellName = location.GridIntersection;
			bs.GridLineCellName = location.GridIntersection;
			bs.Zones = location.ZoneName.LYield();
			bs.Asset2DID = location.ClonedFromAsset2DCommentLocationID;

			if (!bs.IsValid)
				return null;

			return bs;
		}

		public static BimSelection From(APP_FileStoreFile file)
		{
			// Skips cache resolution; a file selection counts as IsSeparate and has no BimDrawing.
			return new BimSelection {FileStoreFile = file};
		}

		/// <summary>
		/// Selects the first cached building with no drawing or level, and returns null when no
		/// building is loaded.
		/// </summary>
		public static BimSelection CreateFreeBIM()
		{
			var building = ProjectCache.Instance.Bim.Buildings.FirstOrDefault();
			var buildingBaseID = building?.Building?.BaseID;
			if (buildingBaseID == null)
				return null;

			return new BimSelection(buildingBaseID.Value, null, null);
		}

		
		/// <summary>
		/// Starts at the preferred map position and the default map zoom, with no building, drawing
		/// or level.
		/// </summary>
		public static BimSelection CreateMap(string mapTypeMatchName = null)
		{
			MapTypeItem selectedMapTypeItem = BimSelection.GetSelectedMapTypeItem(mapTypeMatchName);
			return new BimSelection
			{
				LocationType = LocationType.Map,
				Center = LocationUtilities.PreferredMapPosition,
				ZoomLevel = DrawingUtilities.DefaultMapZoomLevel,
				SelectedMapTypeItem = selectedMapTypeItem
			};
		}

		/// <summary>
		/// Tries the match name first, then the project's default custom map, then the standard
		/// map. For example, an unknown name in a project with no default custom map gives
		/// MapTypeItem.StandardMap.
		/// </summary>
		public static MapTypeItem GetSelectedMapTypeItem(string mapTypeMatchName = null)
		{
			var customMapTypes = ProjectCache.Instance.GetMapCache(UserData.ProjectID).GetCustomMapTypes().ToList();

			MapTypeItem result = null;
			
			if (mapTypeMatchName != null)
			{
				result = BimSelection.GetMapTypeItem(customMapTypes, mapTypeMatchName);
			}

			if (result == null)
			{
				var customMap = customMapTypes.FirstOrDefault(x => x.IsDefaultMap);
				result = customMap == null
					? MapTypeItem.StandardMap
					: new MapTypeItem(customMap);
			}

			return result;
		}

		/// <summary>
		/// The two fixed names map to the built-in map types; any other name is matched against
		/// CreateMatchName of each custom type's ID, and null is returned when none matches.
		/// </summary>
		private static MapTypeItem GetMapTypeItem(IEnumerable<APP_CustomMapType> customMapTypes, string mapTypeMatchName = null)
		{
			switch (mapTypeMatchName)
			{
				case "Standard_Map_Match_Name":
					return MapTypeItem.StandardMap;
				case "Satellite_Map_Match_Name":
					return MapTypeItem.SatelliteMap;
				default:
					var selectedCustomMapType = customMapTypes.FirstOrDefault(x => MapTypeItem.CreateMatchName(x.ID) == mapTypeMatchName);
					if (selectedCustomMapType == null)
						return null;

					return new MapTypeItem(selectedCustomMapType);
			}
		}

		/// <summary>
		/// Takes the first BIM element's unique ID, turning an empty string into null.
		/// </summary>
		private static string GetElementUniqueID(APP_PostLocation location)
		{
			string elementUniqueID = null;
			if (!string.IsNullOrEmpty(location.BIMElements?.FirstOrDefault()?.ElementUniqueID))
			{
				elementUniqueID = location.BIMElements?.FirstOrDefault()?.ElementUniqueID;
			}

			return elementUniqueID;
		}

		/// <summary>
		/// The order is target, then world position, then latitude/longitude, then map position. A
		/// 3D position is converted through Mapping, so with no mapping it returns null at once
		/// instead of falling through to the later sources.
		/// </summary>
		private Double2? GetPosition()

		{
			if (base.TargetPosition != null)
			{
				return this.Mapping?.To2D(base.TargetPosition.Value);
			}

			if (base.WorldPosition != null)
			{
				return this.Mapping?.To2D(base.WorldPosition.Value);
			}

			if (this.LatitudeLongitude != null)
			{
				return this.LatitudeLongitude;
			}

			return base.MapPosition;
		}
	}
}
