using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// Chart settings of a view.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewChartSettings
    {
    }
}
