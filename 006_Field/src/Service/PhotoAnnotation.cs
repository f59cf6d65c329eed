/*
 * Describes one photo annotation by a type value and four slots for box, free-form, arrow and text
 * shapes; nothing here ties which slots are set to the type.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PhotoAnnotation
    {
        public PhotoAnnotationTypeEnum AnnotationType { get; set; }

        public BoxAnnotation Box { get; set; }

        public FreeFormAnnotation FreeForm { get; set; }

        public ArrowAnnotation Arrow { get; set; }

        public TextAnnotation Text { get; set; }
    }
}
