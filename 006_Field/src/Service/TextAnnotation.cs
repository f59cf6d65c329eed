using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Text placed on an annotated image, centred on a point.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class TextAnnotation
    {
        public AnnotationPoint Center { get; set; }

        public string Text { get; set; }
    }
}
