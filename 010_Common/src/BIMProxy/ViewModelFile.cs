using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// One file of a building's 3D model as the proxy lists it.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewModelFile
    {
        public string FileName { get; set; }
        public long Size { get; set; }
    }
}
