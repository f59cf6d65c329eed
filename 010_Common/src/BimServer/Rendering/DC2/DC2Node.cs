using System.Collections.Generic;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// A vector drawing (or part of one) as the renderer draws it; UsesAlpha tells that some of
    /// its colours are translucent, so it is drawn with blending.
    /// </summary>
    public class DC2Node
    {
        public List<MeshGroup> MeshGroups { get; set; } = new List<MeshGroup>();
        public List<TextGroup> TextGroups { get; set; } = new List<TextGroup>();
        public bool UsesAlpha { get; set; }
    }
}
