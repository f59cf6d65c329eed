using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewLevel
    {
        public int ID { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public LevelTypeEnum Type { get; set; }
        public double? Elevation { get; set; }
        public string DefaultDrawingExternalID { get; set; }

        /// <summary>
        /// Tiles of the level's height map (planning levels).
        /// </summary>
        public string CachePath { get; set; }

        /// <summary>
        /// Height of the 3D camera above the level's elevation.
        /// </summary>
        [DataMember(IsRequired = false)]
        public double CameraOffset { get; set; }
    }
}
