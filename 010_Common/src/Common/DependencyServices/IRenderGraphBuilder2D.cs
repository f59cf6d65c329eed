using System.Collections.Generic;
using Common.Overlay;

namespace Common.DependencyServices
{
    /// <summary>
    /// Adds the passes of a 2D (tile map) frame to a render graph.
    /// </summary>
    public interface IRenderGraphBuilder2D
    {
        void AddOverlayElementsRenderPasses(IRenderGraph renderGraph, IEnumerable<OverlayElementBase> overlayElements);
    }
}
