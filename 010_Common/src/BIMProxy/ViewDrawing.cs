/*
 * Describes one drawing: its IDs, name, level, discipline, optional scale and geometry.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewDrawing
    {
        public int ID { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string LevelExternalID { get; set; }
        public string Discipline { get; set; }

        /// <summary>
        /// Nullable, so a drawing may carry no scale; the attribute marks it as not required.
        /// </summary>
        [DataMember(IsRequired = false)]
        public double? Scale { get; set; }

        public ViewDrawingGeoInfo Geometry { get; set; }
    }
}
