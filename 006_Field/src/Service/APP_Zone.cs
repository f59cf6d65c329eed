/*
 * Describes one zone: its ID, area, name and color, three meshes for world, map and
 * latitude/longitude space, building, drawing and level links, layer, ZIndex and key-value
 * properties.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public partial class APP_Zone
    {
        public int  ID { get; set; }

        public int AreaID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Kept as an unsigned 32-bit number, and no channel layout is fixed here.
        /// </summary>
        public uint Color { get; set; }

        public APP_ZoneMesh WorldZoneMesh { get; set; }

        public APP_ZoneMesh MapZoneMesh { get; set; }

        public APP_ZoneMesh LatLonZoneMesh { get; set; }

        public int BuildingBaseID { get; set; }

        public string DrawingExternalID { get; set; }

        public string LevelExternalID { get; set; }

        public int LayerID { get; set; }

        public int ZIndex { get; set; }

        public List<KeyValueShared> ZoneProperties { get; set; }
    }
}
