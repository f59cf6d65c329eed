/*
 * Describes a box by its TopLeft and BottomRight AnnotationPoint, and nothing here checks their
 * order.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class BoxAnnotation
    {
        public AnnotationPoint TopLeft { get; set; }

        public AnnotationPoint BottomRight { get; set; }
    }
}
