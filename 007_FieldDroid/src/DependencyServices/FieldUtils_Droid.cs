using Field.DependencyServices;

namespace Field.Droid.DependencyServices
{
    /// <summary>
    /// Android implementation of IFieldUtils; it adds no members of its own.
    /// </summary>
    public class FieldUtils_Droid : IFieldUtils
    {
    }
}
