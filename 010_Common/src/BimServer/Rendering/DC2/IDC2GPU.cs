using System;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// The GPU side of a drawing mesh or table, made and owned by the platform renderer.
    /// </summary>
    public interface IDC2GPU : IDisposable
    {
    }
}
