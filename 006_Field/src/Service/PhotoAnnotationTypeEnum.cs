using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    /// Defines all types of photo annotation.
    /// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum PhotoAnnotationTypeEnum
    {
        /// <summary>
        /// Starts at 1, so default(PhotoAnnotationTypeEnum) is 0 and matches no annotation type.
        /// </summary>
        Box = 1,
        FreeForm = 2,
        Arrow = 3,
        Text = 4,
    }
}
