using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// Maps a point (u, v) of a drawing to the site: Origin + u * UVec + v * VVec.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewUVTransformation
    {
        public ViewUVTransformationVec3 Origin { get; set; }
        public ViewUVTransformationVec3 UVec { get; set; }
        public ViewUVTransformationVec3 VVec { get; set; }
    }
}
