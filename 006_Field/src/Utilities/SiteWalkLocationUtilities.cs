/*
 * Decides whether a site walk may be created from a current selection or from a node in the
 * drawing tree, returning a flag plus a message that reads "ok" on success. Both entry points
 * reject maps, and both can reach ValidBuildingAndDrawing. That method requires 3D content,
 * rejects vertical drawings and then asks IsDrawingOrLevelPlaced whether the drawing's level is
 * placed. Checks run in a fixed order, and the first failure decides the message.
 */
using System;
using System.Linq;
using BIMProxy;
using MiraTro.Shared.Utils;
using Field.Models;
using MiraTro.Shared.Utilities;

namespace Field.Utilities
{
    public static class SiteWalkLocationUtilities
    {
        public static bool ValidLocationForSiteWalk(BimSelection selection, out string message)
        {
            // A null selection skips every check and is reported as valid.
            if (selection != null)
            {
                if (selection.LocationType == Common.Models.LocationType.Map)
                {
                    message = "SiteWalks cannot be created on maps";
                    return false;
                }

                // A TwinBIM selection is rejected with the AR message before the 3D view check is
                // reached.
                if (selection.TwinBIM)
                {
                    message = "SiteWalks cannot be created in AR";
                    return false;
                }
                if (selection.LocationType == Common.Models.LocationType.View3D)
                {
                    message = "SiteWalks cannot be created on 3D";
                    return false;
                }
                // The building data is inspected only after the location-type checks pass, and a
                // missing BimDrawing passes null geometry on.
                var (isValidSiteWalk, msg) = ValidBuildingAndDrawing(selection.BuildingData, selection.BimDrawing?.Geometry, selection.IsLevelCut,
                                                                     selection.LevelExternalID);
                if (!isValidSiteWalk)
                {
                    message = msg;
                    return false;
                }
            }

            message = "ok";
            return true;
        }

        private static (bool, string) IsDrawingOrLevelPlaced(BuildingData buildingData, ViewDrawingGeoInfo drawing2Site, string levelExternalID)
        {
            ViewLevel drawingLevel = null;
            if (!string.IsNullOrWhiteSpace(levelExternalID))
            {
                drawingLevel = buildingData.GetLevel(levelExternalID);
            }
            // When no level is found by external ID, a building of Volumes construction falls back
            // to its first level, but only when the drawing has Drawing2Site data.
            if (drawingLevel == null && buildingData.Building.ConstructionType == BuildingConstructionTypeEnum.Volumes && drawing2Site?.Drawing2Site != null)
            {
                drawingLevel = buildingData.Levels?.FirstOrDefault();
            }

            // Finding no level at all is treated the same as finding an unplaced one.
            if (drawingLevel == null || !drawingLevel.IsPlaced())
            {
                return (false, "SiteWalks cannot be created on unmapped drawings");
            }

            return (true, "ok");
        }

        public static (bool, string) ValidBuildingAndDrawing(BuildingData buildingData, ViewDrawingGeoInfo drawing2Site, bool levelCut,
                                                            string levelExternalID)
        {
            if (!buildingData.Building.Contains3D)
            {
                return (false, "SiteWalks cannot be created on building without 3D");
            }
            // The vertical test reads only the VVec components of Drawing2Site. Drawings without
            // Drawing2Site skip it and go straight to the placement check.
            if (drawing2Site?.Drawing2Site != null &&
                FieldSharedDrawingUtilities.IsVerticalDrawing2Site(drawing2Site.Drawing2Site.VVec.X, drawing2Site.Drawing2Site.VVec.Y,
                                                                   drawing2Site.Drawing2Site.VVec.Z))
            {
                return (false, "SiteWalks cannot be created on vertical drawings");
            }

            return IsDrawingOrLevelPlaced(buildingData, drawing2Site, levelExternalID);
        }

        public static bool ValidTreeNodeForSiteWalk(BuildingData building, DrawingHierarchyItem item, bool levelCut, out string message)
        {
            switch (item.Type)
            {
                case DrawingHierarchyTypeEnum.Site:
                    // The comparison with false lets a null building through, because null is not
                    // equal to false.
                    if (building?.Building.Contains3D == false)
                    {
                        message = "SiteWalks cannot be created on building without 3D";
                        return false;
                    }
                    break;
                case DrawingHierarchyTypeEnum.Drawing:
                {
                    var (isValidSiteWalk, msg) =
                        ValidBuildingAndDrawing(building, item.Drawing.Geometry, levelCut, item.Drawing.LevelExternalID);
                    if (!isValidSiteWalk)
                    {
                        message = msg;
                        return false;
                    }
                }
                    break;
                case DrawingHierarchyTypeEnum.Building:
                {
                    // Building nodes get only the placement check, which uses the node's own
                    // LevelExternalID, and not the 3D or vertical-drawing checks.
                    var (isValidSiteWalk, msg) =
                        IsDrawingOrLevelPlaced(building, item.Drawing?.Geometry, item.LevelExternalID);
                    if (!isValidSiteWalk)
                    {
                        message = msg;
                        return false;
                    }
                }
                    break;
                case DrawingHierarchyTypeEnum.Map:
                    message = "SiteWalks cannot be created on maps";
                    return false;
            }

            // Node types without a case here, and Site nodes whose building has 3D, are accepted.
            message = "ok";
            return true;
        }
    }
}
