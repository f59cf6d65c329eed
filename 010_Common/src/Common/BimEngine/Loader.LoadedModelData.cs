using System.Collections.Generic;
using BimServer.Rendering;
using BIMProxy;

namespace Common.BimEngine
{
    public static partial class Loader
    {
        /// <summary>
        /// A building's model as the 3D viewer uses it. BuildingID is the revision the model came
        /// from (-1 for the empty scene); MaxID the highest element ID of the element index.
        /// </summary>
        public class LoadedModelData
        {
            public int BuildingBaseID { get; set; }
            public int BuildingID { get; set; }
            public List<SlimNode> Nodes { get; set; } = new List<SlimNode>();
            public string ElementsDirName { get; set; }
            public int MaxID { get; set; }
            public ViewElementFilter SiteBaseFilter { get; set; }
            public List<ElementFilterGroup> FilterGroups { get; set; } = new List<ElementFilterGroup>();
        }
    }
}
