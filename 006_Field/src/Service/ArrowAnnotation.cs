/*
 * Describes an arrow by its Start and End AnnotationPoint, each null until set.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ArrowAnnotation
    {
        public AnnotationPoint Start { get; set; }

        public AnnotationPoint End { get; set; }
    }
}
