/*
 * Holds the loaded data for one building (its levels, models, drawing tree, room data and
 * transform) and answers lookups over it. Drawing lookups walk the DrawingHierarchy tree
 * depth-first, by ID or by external ID, and model lookups find the model whose DrawingIDs list
 * contains a given drawing. GetRooms fetches room data in parallel for each level that can hold
 * rooms. AddRooms and GetRoom2Site share a static lock around the Rooms list. GetGisTransform
 * builds its helper lazily and caches it, and BIMExtensions adds level and building predicates
 * plus a position blend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BIMProxy;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using RalsaRo.Util;
using Field.Caching;
using Field.Models;
using Field.Utilities;
using DotSpatial.Projections;
using Rg.Plugins.Popup.Services;

namespace Field.Models
{
	public class BuildingData
	{
		public ViewBuilding Building { get; set; }

		public List<ViewLevel> Levels { get; set; }

		public List<BuildingModelData> Models { get; set; }

		public List<DrawingHierarchyItem> DrawingHierarchy { get; set; }

		public List<RoomData> Rooms { get; set; }

		public ViewBuildingTransform Transform { get; set; }

        [DataMember(IsRequired = false)]
        public string LatestCacheTag;

        [DataMember(IsRequired = false)]
        public bool HasRoomsForAllLevels;

		/// <summary>
		/// Cached result of GetGisTransform. It stays null while the building has no GIS transform
		/// string.
		/// </summary>
		private GisTransformHelper gisTransform;

		public BuildingData()
		{
		}

		//
		// ViewBuildingModel
		//

		public ViewBuildingModel GetBuildingModel(ViewDrawing drawing)
		{
			if (drawing == null)
			{
				return null;
			}

			// The first model whose DrawingIDs contains the drawing's ID wins. No match gives
			// null.
			return this.Models.FirstOrDefault(model => model.DrawingIDs.Contains(drawing.ID))?.Model;
		}

		public ViewBuildingModel GetBuildingModel(string drawingExternalID)
		{
			var drawing = this.GetDrawing(drawingExternalID);
			return this.GetBuildingModel(drawing);
		}

		//
		// Drawing
		//

		public ViewDrawing GetDrawing(string drawingExternalID)
		{
			// Blank IDs return null before the tree walk, because the walk matches by external ID
			// whenever no numeric ID is given.
			if (string.IsNullOrWhiteSpace(drawingExternalID))
			{
				return null;
			}

			return this.GetDrawingRecursively(this.DrawingHierarchy, drawingExternalID, null);
		}

		public ViewDrawing GetDrawing(int drawingID)
		{
			// Zero and negative IDs are treated as absent and return null.
			if (drawingID <= 0)
			{
				return null;
			}
		
            return this.GetDrawingRecursively(this.DrawingHierarchy, null, drawingID);
		}

		public List<ViewDrawing> GetDrawings()
		{
			return DrawingUtilities.GetDrawings(this.DrawingHierarchy);
		}

		public List<BimDrawing> GetBimDrawings()
		{
			return DrawingUtilities.GetBimDrawings(this.DrawingHierarchy);
		}

		//
		// Level
		//

		public ViewLevel GetLevel(ViewDrawing drawing)
		{
			if (drawing == null)
			{
				return null;
			}

			return this.Levels?.FirstOrDefault(x => x.ExternalID == drawing.LevelExternalID);
		}

		public ViewLevel GetLevel(string levelExternalID)
		{
			return this.Levels?.FirstOrDefault(x => x.ExternalID == levelExternalID);
		}

		/// <summary>
		/// Walks levels from the bottom, relying on Levels being ordered by rising Elevation. With
		/// levels at 0, 3 and 6: eye.Y 4 fails the next-level test at level 0 (4 &lt; 3 is false)
		/// and passes at level 3 (4 &lt; 6), so level 3 is returned. eye.Y 7 reaches the last level
		/// and returns it. eye.Y -1 matches none and returns null.
		/// </summary>
		public ViewLevel GetLevel(Double3 eye)
		{
            if(this.Building.ConstructionType == BuildingConstructionTypeEnum.Infrastructure)
            {
                // For Infrastructure figure level is always the first level
                return this.Levels[0];
            }

			for (int levelIndex = 0; levelIndex < this.Levels.Count; levelIndex++)
			{
                // Find the first level that is *below* the eye
                if(eye.Y > this.Levels[levelIndex].Elevation){

                    // Make sure there are more levels after this so we don't by accident include non-level drawings in the model
                    if (levelIndex < this.Levels.Count-1)
                    {
                        // Another level is only valid if the eye is not higher than that level
                        if(eye.Y < this.Levels[levelIndex+1].Elevation)
                        {
                            return this.Levels[levelIndex];
                        }
                        else
                        {
                            // If the eye is heigher that the level we are checking, then continue to the next
                            continue;
                        }
                    }else
                    {
                        // Else return the last one
                        return this.Levels[levelIndex];
                    }
                }
			}

			return null;
		}

        public ViewLevel GetLevel(int levelID){
            return this.Levels?.FirstOrDefault(x => x.ID == levelID);
        }


		//
		// GetGisTransform -> return the gis transform object of type GisTransformHelper.
		//

		public GisTransformHelper GetGisTransform()
		{
			if (this.gisTransform == null)
			{
				// When the transform string is empty nothing is cached, so the check repeats on
				// every call and null is returned.
				if (!string.IsNullOrEmpty(this.Transform?.GISTransform))
				{
					this.gisTransform = new GisTransformHelper(this.Transform?.GISTransform, CalbedexDotSpatialUtilities.ReprojectPoints, ProjectCache.Instance.Bim.EPSGGrid);
				}
			}

			return this.gisTransform;
		}

		//
		// GetRooms
		//

		public async Task GetRooms()
		{
			// The query is lazy. Task.WhenAll enumerates it, which starts one Task.Run per level
			// that passes CanContainRooms; each task calls the room service and stores the result
			// through AddRooms. A null Levels list skips all of this.
			var tasks = this.Levels?
			            .Where(level => BIMExtensions.CanContainRooms(level))
			            .Select(level => Task.Run(() =>
			                                      {
			                                          var r = Services.WS.Bim.RoomGetForLevel(level.ID);
			                                          this.AddRooms(level, r);
			                                      }));

			if (tasks != null)
			{
				await Task.WhenAll(tasks);
			}
		}

		/// <summary>
		/// Static, so one lock is shared by every BuildingData. It guards Rooms against the
		/// concurrent tasks from GetRooms and against readers in GetRoom2Site.
		/// </summary>
		public static object RoomLock = new object();

		private RoomData AddRooms(ViewLevel level, ResponseRoom r)
		{
			lock (BuildingData.RoomLock)
			{
				if (this.Rooms == null)
				{
					this.Rooms = new List<RoomData>();
				}

				// Replacing any earlier entry keeps a single RoomData per level when GetRooms runs
				// again.
				this.Rooms.RemoveAll(x => x.LevelID == level.ID);

				var rd = new RoomData
				{
					HasRooms = r.Rooms.Any(),
					Room2Site = r.Room2Site,
					LevelID = level.ID
				};
				this.Rooms.Add(rd);
				return rd;
			}
		}

		//
		// GetDraingRecursively
		//

		private ViewDrawing GetDrawingRecursively(List<DrawingHierarchyItem> list, string drawingExternalID, int? drawingID)
		{
			// Depth-first: an item is checked before its children, and its whole subtree is
			// searched before its next sibling. A null list counts as empty. When drawingID is set
			// only IDs are compared; otherwise only external IDs are compared.
			foreach (var item in list ?? new List<DrawingHierarchyItem>())
			{
				if (drawingID != null && (item.Drawing?.ID == drawingID))
				{
					return item.Drawing;
				}
				if (drawingID == null && (item.Drawing?.ExternalID == drawingExternalID))
				{
					return item.Drawing;
				}
				var d = this.GetDrawingRecursively(item.Children, drawingExternalID, drawingID);
				if (d != null)
				{
					return d;
				}
			}

			return null;
		}

		//
		// Get Room2Site Transform
		//

		public ViewUVTransformation GetRoom2Site(int levelID)
		{
			var level = this.Levels.FirstOrDefault(x => x.ID == levelID);

			// Only levels that pass CanContainRooms receive room data from GetRooms, so any other
			// level returns null without taking the lock.
			if (level != null && level.CanContainRooms())
			{
				// Rooms is null until GetRooms has added at least one level, and null is returned
				// then.
				lock (BuildingData.RoomLock)
				{
					return this.Rooms?.FirstOrDefault(x => x.LevelID == levelID)?.Room2Site;
				}
			}

			return null;
		}
	}

    public class RoomData
    {
		public bool HasRooms { get; set; }

		public ViewUVTransformation Room2Site { get; set; }

		public int LevelID { get; set; }
	}

    public class BuildingModelData
    {
        public ViewBuildingModel Model { get; set; }
        public List<int> DrawingIDs { get; set; }
    }

	public static class BIMExtensions
	{
		public static bool IsPlaced(this ViewLevel level)
		{
			// Planning levels count as placed here along with Placed ones.
			return level.Type == LevelTypeEnum.Placed || level.Type == LevelTypeEnum.Planning;
		}

		public static bool CanContainRooms(this ViewLevel level)
		{
			// These are the levels GetRooms queries: placed, with an elevation that is present and
			// not NaN.
			return level.Type == LevelTypeEnum.Placed && level.Elevation.HasValue && !double.IsNaN(level.Elevation.Value);
		}

		public static bool HasHeightMap(this ViewLevel level)
		{
			return level.Type == LevelTypeEnum.Planning && !string.IsNullOrEmpty(level.CachePath);
		}

		public static bool IsConstructionTypeInfrastructure(this ViewBuilding building)
		{
			if (building == null)
			{
				return false;
			}

			return building.ConstructionType == BuildingConstructionTypeEnum.Infrastructure;
		}

	    public static bool IsConstructionTypeBuilding(this ViewBuilding building)
	    {
	        if (building == null)
	        {
	            return false;
	        }

	        return building.ConstructionType == BuildingConstructionTypeEnum.Building;
	    }

		public static Double2? GetPosition(this BimSelection selection)
		{
			//When we are in LH3D we will calculate on positions dependent on the current LocationType

			Double2? pos = selection.LocationType == Common.Models.LocationType.Unreal ? selection.LatitudeLongitude : selection.MapPosition;
			// The result is Target2D moved 1% toward pos. With Target2D (100, 0) and pos (0, 0),
			// tmp is (1, 0) and the result is (99, 0). A null pos makes the result null.
			Double2? tmp = (selection.Target2D - pos) * 0.01;
			return selection.Target2D - tmp;
		}
	}
}
