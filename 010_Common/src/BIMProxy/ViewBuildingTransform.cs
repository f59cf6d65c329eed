using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// The placement of a building; GISTransform is the text that GisTransformHelper reads.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuildingTransform
    {
        public int ID { get; set; }
        public string GISTransform { get; set; }
    }
}
