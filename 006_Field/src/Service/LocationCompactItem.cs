using System.Collections.Generic;

namespace Field.Service
{
    /// <summary>
    /// Compact placement on a drawing, model or map.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class LocationCompactItem
    {
        public int LocationTypeID { get; set; }

        public string DrawingExternalID { get; set; }

        public string LevelExternalID { get; set; }

        /// <summary>
        /// 2D drawing coordinates.
        /// </summary>
        public double View2U { get; set; }

        public double View2V { get; set; }

        /// <summary>
        /// 3D viewpoint; the nullable Target values are absent when no target is set.
        /// </summary>
        public double View3X { get; set; }

        public double View3Y { get; set; }

        public double View3Z { get; set; }

        public double? Target3X { get; set; }

        public double? Target3Y { get; set; }

        public double? Target3Z { get; set; }

        /// <summary>
        /// Null when the location has no geographic position.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public List<string> Zones { get; set; }

        public int BuildingBaseID { get; set; }

        public string RoomExternalID { get; set; }

        public string ElementUniqueID { get; set; }

        public int? Asset2DID { get; set; } // Used internally on the server to minimize the amount of server requests done when caching these 2D AssetChecklists. null check instead of using default(int) of 0
    } // end class LocationCompactItem
}
