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


    }
}
