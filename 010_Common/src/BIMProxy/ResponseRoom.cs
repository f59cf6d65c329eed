using System.Collections.Generic;
using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// The rooms of a level and the mapping from room space to the site.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseRoom
    {
        public List<ViewRoom> Rooms { get; set; } = new List<ViewRoom>();
        public ViewUVTransformation Room2Site { get; set; }
    }
}
