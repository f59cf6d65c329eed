using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    /// <summary>
    /// Where a drawing's tiles are cached and how the drawing lies on the site.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewDrawingGeoInfo
    {
        public string CachePath { get; set; }

        [DataMember(IsRequired = false)]
        public ViewUVTransformation Drawing2Site { get; set; }
    }
}
