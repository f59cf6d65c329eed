using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Selects the safety dashboard's data in a view request.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SafetyDashboard
    {
    }
}
