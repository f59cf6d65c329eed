using Calbedex.GIS.Models;
using Calbedex.GIS.ReadModels;
using Calbedex.GIS.Tiling;

namespace Field.Models
{
    /// <summary>
    /// Display data for one group within a map layer.
    /// </summary>
    public class GisGroupData
    {
        public string LayerName { get; set; }

        /// <summary>
        /// Colour is stored as an int.
        /// </summary>
        public int Color { get; set; }

        public GisGeometryGroup Group { get; set; }

        public int AttributeCount { get; set; }

        /// <summary>
        /// A group of the given layer: named and coloured after the layer.
        /// </summary>
        public GisGroupData(GisLayerData layer, GisGeometryGroup group)
        {
            LayerName = layer.Item?.Title;
            Color = layer.Item?.Color ?? 0;
            Group = group;
            AttributeCount = group?.Attributes?.Count ?? 0;
        }


    }
}
