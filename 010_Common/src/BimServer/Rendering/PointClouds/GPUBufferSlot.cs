using System;

namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// A node's GPU buffer, set by the loading thread and read by the render thread; both go
    /// through one lock, so the renderer never draws a buffer while it is replaced or freed.
    /// </summary>
    public class GPUBufferSlot : IDisposable
    {
        readonly object _lock = new object();
        GPUBuffer _buffer;

        public void Read(Action<GPUBuffer> read)
        {
            lock (_lock)
            {
                read(_buffer);
            }
        }

        /// <summary>
        /// Puts a new buffer in the slot; the one it replaces is disposed.
        /// </summary>
        public void Set(GPUBuffer buffer)
        {
            lock (_lock)
            {
                if (_buffer != null && !ReferenceEquals(_buffer, buffer))
                {
                    (_buffer.Buffer as IDisposable)?.Dispose();
                }
                _buffer = buffer;
            }
        }

        public void Dispose()
        {
            Set(null);
        }
    }
}
