/*
 * Wraps either a level or a drawing in one model with a common name, external ID, geometry and
 * prefixed string ID. The level constructor builds geometry from the level's cache path alone and
 * keeps its elevation. The drawing constructor takes the drawing's own geometry and scale. When
 * the geometry has no drawing-to-site mapping, the elevation feeds the fallback mapping. Prefixed
 * IDs take the form "level-N" or "drawing-N", and the static overload builds the same keys for
 * hierarchy items. The area file revision ID is looked up in the project cache on every read.
 */
using System;
using System.Collections.Generic;
using BIMProxy;
using Field.Caching;

namespace Field.Models
{
    public class BimDrawing
    {
        public string Name { get; set; }
        public string DrawingExternalID { get; set; }
        public string LevelExternalID { get; set; }
        /// <summary>
        /// Prefers the drawing's own external ID; the level constructor never sets
        /// DrawingExternalID, so those instances yield LevelExternalID.
        /// </summary>
        public string ExternalID => !string.IsNullOrEmpty(DrawingExternalID) ? DrawingExternalID : LevelExternalID;
        public ViewDrawingGeoInfo Geometry { get; set; }
        public string PrefixedID { get; }
        public int ID { get; set; }

        public bool IsDrawing { get; private set; }

        /// <summary>
        /// Only the level constructor sets this; for drawings it stays null and BaseTransformation
        /// uses 0.
        /// </summary>
        private double? Elevation { get; set; }
        public double? Scale { get; set; }

        public BimDrawing(ViewLevel level)
        {
            Name = level.Name;
            LevelExternalID = level.ExternalID;
            ID = level.ID;
            Geometry = new ViewDrawingGeoInfo { CachePath = level.CachePath };
            Elevation = level.Elevation;
            PrefixedID = GetPrefixedID(DrawingHierarchyTypeEnum.Level, level.ID);
            IsDrawing = false;
            Scale = 1;
        }

        public BimDrawing(ViewDrawing drawing)
        {
            Name = drawing.Name;
            DrawingExternalID = drawing.ExternalID;
            LevelExternalID = drawing.LevelExternalID;
            Geometry = drawing.Geometry;
            ID = drawing.ID;
            PrefixedID = GetPrefixedID(DrawingHierarchyTypeEnum.Drawing, drawing.ID);
            IsDrawing = true;
            Scale = drawing.Scale;
        }

        /// <summary>
        /// Fallback mapping with the origin raised to the elevation on Y, U along +X and V along
        /// -Z; a new object is built on every read.
        /// </summary>
        private ViewUVTransformation BaseTransformation => new ViewUVTransformation
        {
            Origin = new ViewUVTransformationVec3 { Y = Elevation.GetValueOrDefault() },
            UVec = new ViewUVTransformationVec3 { X = 1 },
            VVec = new ViewUVTransformationVec3 { Z = -1 }
        };

        public Common.Models.Mapping2D3D Drawing2SiteMapping => Geometry.Drawing2Site != null ? new Common.Models.Mapping2D3D(Geometry.Drawing2Site) : new Common.Models.Mapping2D3D(BaseTransformation);

        /// <summary>
        /// A revision the cache does not return becomes 0 through GetValueOrDefault.
        /// </summary>
        public int AreaFileRevisionID => ProjectCache.Instance.Bim.GetAreaFileRevisionID(ID).GetValueOrDefault();

        public static string GetPrefixedID(DrawingHierarchyItem item)
        {
            var id = item.DrawingID;
            if (item.Type == DrawingHierarchyTypeEnum.Level || item.Type == DrawingHierarchyTypeEnum.Folder)
            {
                // For levels and folders, DrawingID is replaced by the level's numeric ID, found
                // via the building and the level external ID; if either lookup yields null, the id
                // is 0, giving "level-0".
                id = ProjectCache.Instance.Bim.GetBuildingData(item.BuildingBaseID)?.GetLevel(item.LevelExternalID)?.ID ?? 0;
            }
            return GetPrefixedID(item.Type, id);
        }

        /// <summary>
        /// Folder and Level share the "level-" prefix and any other type returns null; for example,
        /// Drawing with 42 gives "drawing-42".
        /// </summary>
        private static string GetPrefixedID(DrawingHierarchyTypeEnum type, int id)
        {
            switch (type)
            {
                case DrawingHierarchyTypeEnum.Drawing:
                    return $"drawing-{id}";
                case DrawingHierarchyTypeEnum.Folder:
                case DrawingHierarchyTypeEnum.Level:
                    return $"level-{id}";
            }
            return null;
        }
    }
}
