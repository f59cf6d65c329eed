using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Attribute a view column or field setting refers to.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewAttribute
    {
    }
}
