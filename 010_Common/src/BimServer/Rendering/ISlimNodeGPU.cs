using System;

namespace BimServer.Rendering
{
    /// <summary>
    /// The GPU buffers the platform renderer made for a SlimNode.
    /// </summary>
    public interface ISlimNodeGPU : IDisposable
    {
    }
}
