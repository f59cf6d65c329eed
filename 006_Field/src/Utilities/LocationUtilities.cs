/*
 * Converts several location sources (BIM selections, viewed locations and compact items) into the
 * APP_PostLocation payload sent to the server, and maps location types between the enum, integer
 * and string forms. It also checks whether a payload is complete enough to post, and picks a start
 * position for the map. For a drawing, it loads grid lines and snapping data through the shared
 * TileCache, reading the cache first and downloading otherwise. It computes a 2D bounding box for
 * zones by projecting their meshes onto a drawing or level plane. The methods share no state of
 * their own; the cache, settings and saved position all live in other singletons.
 */
using System;
using Common.Models;
using System.Threading.Tasks;
using Common.Caching;
using System.IO;
using Field.Models;
using Field.Service;
using System.Collections.Generic;
using Common.DependencyServices;
using System.Linq;
using Field.Service.ApiDevInteraction;
using Common.Utilities;
using Field.Caching;
using System.Xml;
using BimServer.Shared;
using TileEngine.TileProvider;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using BIMProxy;
using static BimServer.Shared.DrawingGridCell;

namespace Field.Utilities
{
    public static class LocationUtilities
    {
        /// <summary>
        /// Builds a post payload from the current selection. Missing building, drawing, map, world,
        /// camera and click values become 0, and missing room IDs become an empty string. Target
        /// and latitude/longitude stay null when absent. BIMElements is either empty or holds the
        /// single selected element. A null selection yields null.
        /// </summary>
        public static APP_PostLocation ToPostLocation(this BimSelection selection)
        {
            if (selection == null)
                return null;

            var postLocation = new APP_PostLocation()
            {
                BuildingBaseID = selection.BuildingBaseID,
                BuildingID = selection.Building?.ID ?? 0,
                BuildingModelRevision = selection.BuildingData?.GetBuildingModel(selection.Drawing)?.Revision ?? 0,
                BuildingRevision = selection.Building?.Revision ?? 0,
                DrawingExternalID = selection.DrawingExternalID,
                LevelExternalID = IncludeLevelExternalID(selection) ? selection.Level.ExternalID : "",
                DrawingID = selection.Drawing?.ID ?? 0,
                LocationType = LocationUtilities.ToLocationType(selection.LocationType),
                MapU = selection.MapPosition?.X ?? 0,
                MapV = selection.MapPosition?.Y ?? 0,
                RoomExternalID = selection.Room?.UniqueID ?? "",
                BIMElements = string.IsNullOrEmpty(selection.ElementUniqueID) ? new List<PostBIMElement>() : new List<PostBIMElement>()
                {
                    new PostBIMElement() { ElementUniqueID = selection.ElementUniqueID }
                },
                CloneFromAsset2DID = selection.Asset2DID,
                ZoomLevel = selection.ZoomLevel ?? 0,
                WorldX = selection.WorldPosition?.X ?? 0,
                WorldY = selection.WorldPosition?.Y ?? 0,
                WorldZ = selection.WorldPosition?.Z ?? 0,
                CamX = selection.CameraDirection?.X ?? 0,
                CamY = selection.CameraDirection?.Y ?? 0,
                CamZ = selection.CameraDirection?.Z ?? 0,
                ClickX = selection.ClickDirection?.X ?? 0,
                ClickY = selection.ClickDirection?.Y ?? 0,
                ClickZ = selection.ClickDirection?.Z ?? 0,
                TargetX = selection.TargetPosition?.X,
                TargetY = selection.TargetPosition?.Y,
                TargetZ = selection.TargetPosition?.Z,
                Latitude = selection.LatitudeLongitude?.X,
                Longitude = selection.LatitudeLongitude?.Y,
                FieldOfViewY = selection.FieldOfViewY ?? 0,
                Images = new List<PostLocationImage>(), // Populated with .Add(...) later if appropriate
                PeeledUniqueIDs = selection.PeeledUniqueIDs?.ToList(),
                GridIntersection = selection.GridLineCellName,
                LimitZoneIDs = selection.LimitZoneIDs
            };

            // Only a selection that carries a cube-view screenshot gets an image. IsValidLocation
            // depends on this image for POINT_2D3D locations.
            if (selection.CubeViewScreenshotBytes != null)
            {
                postLocation.Images.Add(new PostLocationImage()
                {
                    Data = selection.CubeViewScreenshotBytes.ToArray(),
                    Type = LocationImageTypeEnum.Location3D,
                    FileName = "location3D.jpg",
                });
            }
            return postLocation;
        }

        /// <summary>
        /// Not an extension method, unlike the other two overloads. The location type is copied as
        /// an integer without conversion. BIMElements drops entries with empty IDs, and it is null,
        /// not empty, when ViewBIMElements is null. This is the only overload that copies
        /// ModuleText and LocationText.
        /// </summary>
        public static APP_PostLocation ToPostLocation(APP_ViewLocation location)
        {
            if (location == null)
                return null;

            // Camera, click, target and world values pass through unchanged, including nulls; only
            // MapU and MapV fall back to 0.
            var postLocation = new APP_PostLocation()
            {
                LocationType = location.LocationTypeID,
                BIMElements = location.ViewBIMElements?.Where(element => !string.IsNullOrEmpty(element.ElementUniqueID)).Select(element =>
                    new PostBIMElement()
                    {
                        ElementUniqueID = element.ElementUniqueID
                    }).ToList(),
                BuildingID = location.BuildingID,
                BuildingBaseID = location.BuildingBaseID,
                DrawingExternalID = location.DrawingExternalID,
                LevelExternalID = location.LevelExternalID,
                RoomExternalID = location.RoomExternalID,
                CloneFromAsset2DID = location.ClonedFromAsset2DCommentLocationID,
                MapU = location.MapU ?? 0,
                MapV = location.MapV ?? 0,
                ZoomLevel = location.ZoomLevel,
                WorldX = location.View3X,
                WorldY = location.View3Y,
                WorldZ = location.View3Z,
                CamX = location.Dir3X,
                CamY = location.Dir3Y,
                CamZ = location.Dir3Z,
                ClickX = location.Click3X,
                ClickY = location.Click3Y,
                ClickZ = location.Click3Z,
                TargetX = location.Target3X,
                TargetY = location.Target3Y,
                TargetZ = location.Target3Z,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                PeeledUniqueIDs = location.PeeledUniqueIDs?.ToList(),
                ModuleText = location.ModuleText,
                LocationText = location.LocationText,
                GridIntersection = location.GridIntersection
            };
            return postLocation;
        }

        /// <summary>
        /// Not perfect, but used enough to be a helper method.
        /// </summary>
        public static APP_PostLocation ToPostLocation(this LocationCompactItem location)
        {
            // Fills only the fields a compact item has. Building ID, drawing ID, zoom, camera and
            // click values are left at their defaults, so a 2D or 2D3D result from here fails the
            // building check in IsValidLocation.
            if (location == null)
                return null;

            var postLocation = new APP_PostLocation()
            {
                LocationType = location.LocationTypeID,
                BIMElements = string.IsNullOrEmpty(location.ElementUniqueID) ? new List<PostBIMElement>() :
                    new List<PostBIMElement>()
                    {
                        new PostBIMElement() { ElementUniqueID = location.ElementUniqueID }
                    },
                DrawingExternalID = location.DrawingExternalID,
                LevelExternalID = location.LevelExternalID,
                WorldX = location.View3X,
                WorldY = location.View3Y,
                WorldZ = location.View3Z,
                MapU = location.View2U,
                MapV = location.View2V,
                TargetX = location.Target3X,
                TargetY = location.Target3Y,
                TargetZ = location.Target3Z,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                BuildingBaseID = location.BuildingBaseID,
                RoomExternalID = location.RoomExternalID,
                CloneFromAsset2DID = location.Asset2DID
            };
            return postLocation;
        }

        /// <summary>
        /// Maps the selection enum to the server's integer type. Any value other than the four
        /// known types, UNKNOWN included, becomes 0.
        /// </summary>
        public static int ToLocationType(this LocationType v)
        {
            switch (v)
            {
                case LocationType.POINT_2D:
                    return (int)APP_TaskLocationType.E_2D;
                case LocationType.POINT_2D3D:
                    return (int)APP_TaskLocationType.E_2D3D;
                case LocationType.FILE:
                    return (int)APP_TaskLocationType.FILE;
                case LocationType.MAP:
                    return (int)APP_TaskLocationType.MAP;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of the enum-to-int mapping. Null, 0 or any unmatched integer gives UNKNOWN, so
        /// converting UNKNOWN to int and back returns UNKNOWN.
        /// </summary>
        public static LocationType ToLocationType(int? v)
        {
            if (v.HasValue)
            {
                switch (v.Value)
                {
                    case (int)APP_TaskLocationType.E_2D:
                        return LocationType.POINT_2D;
                    case (int)APP_TaskLocationType.E_2D3D:
                        return LocationType.POINT_2D3D;
                    case (int)APP_TaskLocationType.FILE:
                        return LocationType.FILE;
                    case (int)APP_TaskLocationType.MAP:
                        return LocationType.MAP;
                }
            }
            return LocationType.UNKNOWN;
        }

        /// <summary>
        /// Matches the exact, case-sensitive strings "2D", "2D3D", "file" and "map". Other
        /// spellings such as "Map", and null, fall to the default and return 0.
        /// </summary>
        public static int ToLocationType(string v)
        {
            switch (v)
            {
                case "2D":
                    return (int)APP_TaskLocationType.E_2D;
                case "2D3D":
                    return (int)APP_TaskLocationType.E_2D3D;
                case "file":
                    return (int)APP_TaskLocationType.FILE;
                case "map":
                    return (int)APP_TaskLocationType.MAP;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The externalID on a Level is the combination of the level number and the type of the level
        /// because we don't have revit export names and information inside the app :-/
        /// We want don't to send it to the server if the LevelType is real 
        /// and we are posting a location on a drawing. This bug only happend prior to 2019, r3378.
        /// </summary>
        /// <returns><c>true</c>, if level external I was included, <c>false</c> otherwise.</returns>
        /// <param name="selection">Selection.</param>
        public static bool IncludeLevelExternalID(BimSelection selection)
        {
            // Truth table: no level gives false; a level whose type is not REAL gives true; a REAL
            // level with no drawing gives true; a REAL level on a drawing gives false. The cast
            // converts the enum by its underlying value into the BIMProxy enum before comparing.
            return selection.Level != null && (selection.Level.Type != (BIMProxy.LevelTypeEnum)LevelTypeEnum.REAL || selection.Drawing == null);
        }

        public static string LocationImage2DNear(this APP_TaskReport report)
        {
            // A null report passes null to GetURL; what comes back in that case is decided by
            // FieldUtilities.
            return FieldUtilities.GetURL(report?.Image2DNear);
        }

        public static string LocationImage2DFar(this APP_TaskReport report)
        {
            return FieldUtilities.GetURL(report?.Image2DFar);
        }

        public static string LocationImage3D(this APP_TaskReport report)
        {
            return FieldUtilities.GetURL(report?.Image3D);
        }

        /// <summary>
        /// Changes the receiver in place and returns that same instance. Level, room and element
        /// stay as they were. Only the drawing references and the map position come from the new
        /// location.
        /// </summary>
        public static BimSelection UpdatePlannedLocation(this BimSelection location, BimSelection newLocation)
        {
            //keep old GUID: location.BimDrawing.Guid (used for APP_AddKIR2 and APP_AddQI2 for module limiting)
            location.BimDrawing = newLocation.BimDrawing;
            location.Drawing = newLocation.Drawing;

            // The map position is projected again from the stored world position through the new
            // drawing's mapping. With no world position, the old MapPosition is kept, even though
            // it was measured on the previous drawing.
            if (location.WorldPosition != null)
                location.MapPosition = newLocation.Mapping.To2D((Double3)location.WorldPosition);

            return location;
        }

        /// <summary>
        /// Fallback pair, in the same (latitude, longitude) order as the saved position below. A
        /// new value is built on each access.
        /// </summary>
        static Double2 DefaultMapPosition => new Double2(55.0, 12.0);

        public static Double2 PreferredMapPosition
        {
            get
            {
                GeoPosition savedPosition = LocationHelper.SavedPosition;
                Double2 mapPosition = DefaultMapPosition;
                // The saved position is used only when both coordinates are non-zero, so a saved
                // point with exactly 0 latitude or longitude falls back to the default.
                if (savedPosition != null && savedPosition.Longitude != 0 && savedPosition.Latitude != 0)
                {
                    mapPosition = new Double2(savedPosition.Latitude, savedPosition.Longitude);
                }
                return mapPosition;
            }
        }

        /// <summary>
        /// Returns the grid-line file for a drawing, or null. Passing getFromCache = false skips
        /// the cache lookup and goes straight to the remote check and download. Null also comes
        /// back when the remote file can't be reached.
        /// </summary>
        public static async Task<MemoryStream> GetOrDownloadGridLinesAsync(BimDrawing drawing, bool getFromCache = true)
        {
            string gridLinesUrl = null;
            try
            {
                // Grid lines sit next to the drawing's cache path with a ".grd" suffix. The same
                // URL is used as the cache key and as the download address.
                gridLinesUrl = drawing.Geometry.CachePath.HTTPSify() + ".grd";
                if (getFromCache && TileCache.Instance.Contains(gridLinesUrl))
                    return new MemoryStream(TileCache.Instance.Get(gridLinesUrl));
                else if (await TileCache.Instance.CanAccessRemoteFile(gridLinesUrl))
                    return (await TileCache.Instance.DownloadAndAddAsync(gridLinesUrl)).Stream;
            }
            catch
            {
                // After any failure the cache entry is removed, so the next call checks the remote
                // file again instead of reading that entry. If the failure came before the URL was
                // built, the removal runs with a null key. Errors from the removal itself are
                // ignored.
                try
                {
                    TileCache.Instance.Remove(gridLinesUrl);
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Parses grid-line XML on a thread-pool thread. A null stream, malformed XML or a failure
        /// in GetGridFromXml all give null rather than an exception. The stream is read but not
        /// disposed here.
        /// </summary>
        public static async Task<Grid2?> GetGridLines(Stream content)
        {
            if (content == null)
                return null;

            return await Task.Run<Grid2?>(() =>
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(content);
                    return DrawingGridCell.GetGridFromXml(doc);
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }

        public static string GetSnapDownloadUrl(BimDrawing drawing)
        {
            // Same base path as the grid lines, with a gzip snapping suffix and a client query
            // parameter.
            return drawing.Geometry.CachePath.HTTPSify() + ".snap.gzip?client=true";
        }

        /// <summary>
        /// Follows the same cache-then-download pattern as GetOrDownloadGridLinesAsync. Here the
        /// URL is built outside the try block, so an exception while building it goes to the caller
        /// instead of coming back as null.
        /// </summary>
        public static async Task<MemoryStream> GetOrDownloadSnappingAsync(BimDrawing drawing, bool getFromCache = true)
        {
            var snapUrl = GetSnapDownloadUrl(drawing);
            try
            {
                if (getFromCache && TileCache.Instance.Contains(snapUrl))
                    return new MemoryStream(TileCache.Instance.Get(snapUrl));
                else if (await TileCache.Instance.CanAccessRemoteFile(snapUrl))
                    return (await TileCache.Instance.DownloadAndAddAsync(snapUrl)).Stream;
            }
            catch
            {
                try
                {
                    TileCache.Instance.Remove(snapUrl);
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Returns null if everything is 0. Also returns null if any values are null. Otherwise,
        /// if three are non-null, the double3 is returned. 
        /// </summary>
        public static Double3? GetZeroAsNull(double? x, double? y, double? z)
        {
            // Checks run in order: null, then all-zero, then NaN. (0,0,5) returns a Double3,
            // (0,0,0) returns null, and (1,NaN,2) returns null. Infinite values pass through.
            if (x == null || y == null || z == null)
                return null;
            if (x == 0 && y == 0 && z == 0)
                return null;
            if (double.IsNaN(x.Value) || double.IsNaN(y.Value) || double.IsNaN(z.Value))
                return null;

            return new Double3(x.Value, y.Value, z.Value);
        }

        /// <summary>
        /// Returns null if everything is 0. Also returns null if any values are null. Otherwise,
        /// if both are non-null, the double2 is returned. 
        /// </summary>
        public static Double2? GetZeroAsNull(double? x, double? y)
        {
            // The two-value form of the rules above: (0,3) returns a Double2, while (0,0) and
            // (NaN,1) return null.
            if (x == null || y == null)
                return null;
            if (x == 0 && y == 0)
                return null;
            if (double.IsNaN(x.Value) || double.IsNaN(y.Value))
                return null;
            return new Double2(x.Value, y.Value);
        }

        /// <summary>
        /// Returns null when neither a drawing nor a level is given. Otherwise each zone's points
        /// are projected into one 2D box.
        /// </summary>
        public static RalsaRo.Geometry2D.AABS GetBoundingBoxForZone(BIMProxy.ViewDrawing drawing, BIMProxy.ViewLevel level, List<APP_Zone> zones)
        {
            RalsaRo.Geometry2D.AABS result = null;
            Mapping2D3D mapping = null;
            if (drawing != null)
            {
                // A drawing's own site transform takes precedence. Without one, a fixed plane is
                // used whose U axis is world X and whose V axis is world −Z.
                if (drawing.Geometry.Drawing2Site != null)
                    mapping = new Mapping2D3D(drawing.Geometry.Drawing2Site);
                else // This is what's used when APP_GetAssetData2D.Drawing.Geometry.Drawing2Site is null
                    mapping = new Mapping2D3D(new BIMProxy.ViewUVTransformation
                    {
                        Origin = new BIMProxy.ViewUVTransformationVec3 { X = 0, Y = 0, Z = 0 },
                        UVec = new BIMProxy.ViewUVTransformationVec3 { X = 1, Y = 0, Z = 0 },
                        VVec = new BIMProxy.ViewUVTransformationVec3 { X = 0, Y = 0, Z = -1 },
                    });
            }
            else if (level != null)
            {
                // With no drawing, the level's plane uses the same axes, with its origin raised to
                // the level elevation (0 when the elevation is null).
                mapping = new Mapping2D3D(new BIMProxy.ViewUVTransformation()
                {
                    Origin = new BIMProxy.ViewUVTransformationVec3() { X = 0, Y = level.Elevation.GetValueOrDefault(), Z = 0 },
                    UVec = new BIMProxy.ViewUVTransformationVec3() { X = 1, Y = 0, Z = 0 },
                    VVec = new BIMProxy.ViewUVTransformationVec3() { X = 0, Y = 0, Z = -1 },
                });
            }
            if (mapping != null)
            {
                var allMapPoints = new List<Double2>();
                foreach (var zone in zones)
                {
                    // For each zone the world mesh takes precedence over the map mesh. Positions
                    // are flat pairs, read two at a time.
                    if (zone.WorldZoneMesh?.Positions.Any() == true)
                    {
                        for (int i = 0; i < zone.WorldZoneMesh.Positions.Count; i += 2)
                        {
                            // A world pair is read as (X, Z), and Y is set to 0 before projection.
                            // For example, the pair (4, 7) becomes the point (4, 0, 7) and is then
                            // mapped to 2D.
                            Double3 worldPoint = new Double3(zone.WorldZoneMesh.Positions[i], 0, zone.WorldZoneMesh.Positions[i + 1]);
                            Double2 mapPoint = mapping.To2D(worldPoint);
                            allMapPoints.Add(mapPoint);
                        }
                    }
                    else if (zone.MapZoneMesh?.Positions.Any() == true)
                    {
                        for (int i = 0; i < zone.MapZoneMesh.Positions.Count; i += 2)
                        {
                            // Map mesh pairs are already in 2D map coordinates, so they are added
                            // without projection.
                            allMapPoints.Add(new Double2(zone.MapZoneMesh.Positions[i], zone.MapZoneMesh.Positions[i + 1]));
                        }
                    }
                }
                result = new RalsaRo.Geometry2D.AABS();
                result.Update(allMapPoints);
            }
            return result;
        }

        public static bool IsValidLocation(APP_PostLocation location, string registrationType)
        {
            // A null location converts to UNKNOWN and is treated as valid by the final return.
            var locationType = LocationUtilities.ToLocationType(location?.LocationType);
            if (locationType == LocationType.POINT_2D3D || locationType == LocationType.POINT_2D)
            {
                // For 2D and 2D3D locations, both building IDs must be non-zero. Then either a
                // level external ID or a drawing ID together with its external ID must be present.
                var isBuildingValid = location.BuildingBaseID != 0 && location.BuildingID != 0;
                // should follow the same logic as BimSelection PostLocation: levelextid && drawingid && drawingextid
                var isLevelAndDrawingValid = !string.IsNullOrWhiteSpace(location.LevelExternalID)
                    || (!string.IsNullOrWhiteSpace(location.DrawingExternalID) && location.DrawingID != 0);
                bool isLocationImageValid = true;
                // Only 2D3D needs an image. The first image must have data, so for a 2D3D
                // selection without a screenshot the result is false.
                if (locationType == LocationType.POINT_2D3D)
                    isLocationImageValid = location.Images?.FirstOrDefault()?.Data != null;

                var isValid = isBuildingValid && isLevelAndDrawingValid && isLocationImageValid;

                // Each failed check shows an alert and sends a crash report with the three flags.
                // A caller that calls this repeatedly will show the alert each time.
                if (!isValid)
                {
                    // Possibly the user should have already seen a dialog that tells them that he/she
                    // must "Resync site data" before continuing. However, for registratins in mock
                    // module configurations, that message doesn't appear, so we handle it here.
                    AppUtils.DisplayAlert(L.T("Error in selected location"),
                                 L.T("Please choose the location again."));

                    CrashReporting.ReportError(new Exception(
                        registrationType + ": Invalid PostLocation"),
                        $"isBuildingValid={isBuildingValid}",
                        $"isLevelAndDrawingValid={isLevelAndDrawingValid}",
                        $"hasLocationImage={isLocationImageValid}");
                }

                return isValid;
            }

            return true; // LocationType isn't 2d or 2d3d, so it's valid
        }

        public static bool IsValidLocation(BimSelection location, string registrationType)
        {
            // Goes through the selection converter, so the rules match what would actually be
            // posted. A null selection is reported as valid.
            return IsValidLocation(ToPostLocation(location), registrationType);
        }

        /// <summary>
        /// From project settings, we retrieve the site location and return as a BimSelection if
        /// permitted. Returns <c>null</c> if not.
        /// </summary>
        /// <returns>BimSelection if permitted, otherwise null.</returns>
        public static BimSelection GetLocationFromProjectSettings()
        {
            // Builds a selection from the cached project settings; the result may be null.
            var selection = BimSelection.From(ProjectCache.Instance.Settings);

            // A map-type location is dropped unless the current project has MapEnabled set to
            // true. A missing current project or a null flag also drops it.
            if (selection?.LocationType == LocationType.MAP &&
                UserCache.Instance.ProjectItemCache.CurrentProject?.MapEnabled != true)
            {
                selection = null;
            }

            return selection;
        }
    }
}
