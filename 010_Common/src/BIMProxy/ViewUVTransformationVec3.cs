/*
 * A plain X, Y, Z triple of doubles with no behavior of its own.
 */
using System.Reflection;

namespace BIMProxy
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewUVTransformationVec3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
