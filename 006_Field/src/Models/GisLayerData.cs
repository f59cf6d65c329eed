using Calbedex.GIS.Models;
using Calbedex.GIS.ReadModels;
using Calbedex.GIS.Tiling;
using Field.Service;
using RalsaRo.Geometry2D;

namespace Field.Models
{
    /// <summary>
    /// Pairs a map layer with its compact item and bounds.
    /// </summary>
    public class GisLayerData
    {
        public GisGeometryLayer Layer { get; set; }

        public APP_GisCompactItem Item { get; set; }

        public AABS BoundingBox { get; set; }

        /// <summary>
        /// Throws when Item is null.
        /// </summary>
        public int ID => Item.ID;

        /// <summary>
        /// True once the layer's geometry is loaded, so its groups can be drawn and tapped.
        /// </summary>
        public bool IsActive => Layer != null;

    }
}
