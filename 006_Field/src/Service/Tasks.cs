using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Selects tasks in a view request.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class Tasks
    {
    }
}
