/*
 * Describes a location: its type, drawing, building, level and room names or external IDs, map and
 * latitude/longitude coordinates, zoom, 3D view, direction, target and click points, BIM elements,
 * grid intersection, zone, and module and location text.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ViewLocation
    {

        public int LocationTypeID { get; set; }

        public int? DrawingID { get; set; }

        public string DrawingExternalID { get; set; }

        public string DrawingName { get; set; }

        public string BuildingName { get; set; }

        public string LevelExternalID { get; set; }

        public string LevelName { get; set; }

        public string RoomExternalID { get; set; }

        public string RoomName { get; set; }

        /// <summary>
        /// Latitude and Longitude are each nullable on their own, so a location may carry one
        /// without the other, and the same holds for MapU and MapV.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public double? MapU { get; set; }

        public double? MapV { get; set; }

        /// <summary>
        /// Unlike the coordinates around it, ZoomLevel is not nullable and reads 0 when unset.
        /// </summary>
        public double ZoomLevel { get; set; }

        /// <summary>
        /// Each 3D triple (View3, Dir3, Target3 and later Click3) is split into three nullable
        /// axes, with no rule that they are set together.
        /// </summary>
        public double? View3X { get; set; }

        public double? View3Y { get; set; }

        public double? View3Z { get; set; }

        public double? Dir3X { get; set; }

        public double? Dir3Y { get; set; }

        public double? Dir3Z { get; set; }

        public double? Target3X { get; set; }

        public double? Target3Y { get; set; }

        public double? Target3Z { get; set; }

        public List<ViewBIMElement> ViewBIMElements { get; set; }

        public string GridIntersection { get; set; }

        public int? ClonedFromAsset2DCommentLocationID { get; set; }

        public string ZoneName { get; set; }

        public List<string> PeeledUniqueIDs { get; set; }

        public int BuildingBaseID { get; set; }

        public double? Click3X { get; set; }

        public double? Click3Y { get; set; }

        public double? Click3Z { get; set; }

        public int BuildingID { get; set; }

        public string ModuleText { get; set; }

        public string LocationText { get; set; }
    }
}
