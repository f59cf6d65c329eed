using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// What the 3D viewer was opened for, handed to filter loading along with the building.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class Response3DContext
    {
    }
}
