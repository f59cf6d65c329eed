using System.Collections.Generic;
using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// A building model and the drawings (of those asked for) that were made from it.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuildingModelDrawings
    {
        public ViewBuildingModel Model { get; set; }
        public List<int> DrawingIDs { get; set; } = new List<int>();
    }
}
