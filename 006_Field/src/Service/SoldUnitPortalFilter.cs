using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Sold unit portal filter of a view request.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SoldUnitPortalFilter
    {
    }
}
