/*
 * A free-form annotation stored as a list of points, null until assigned.
 */
using System.Collections.Generic;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class FreeFormAnnotation
    {
        public List<AnnotationPoint> Points { get; set; }
    }
}
