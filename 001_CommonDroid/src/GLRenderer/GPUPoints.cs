/*
 * Holds the GL buffer names of one point chunk and, once loaded, passes them to the supplied
 * callback on Dispose or finalization.
 */
using System;
using BimServer.Rendering.PointClouds;
using OpenTK.Graphics.ES20;
using GL = OpenTK.Graphics.ES20.GL;

namespace Common.Droid.GLRenderer
{
    class GPUPoints : GPUBufferInterface, IDisposable
    {
        private Action<int[]> DisposeAction;

        private bool _IsDisposed;
        public bool IsDisposed => _IsDisposed;

        /// <summary>
        /// Names start at -1, so the object counts as loaded only after a positive position buffer
        /// name has been assigned.
        /// </summary>
        public bool IsLoaded => PositionBufferIndex > 0;
        public int PositionBufferIndex { get; set; } = -1;
        public int ColorBufferIndex { get; set; } = -1;

        public GPUPoints(Action<int[]> disposeAction)
        {
            DisposeAction = disposeAction;
        }

        ~GPUPoints()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;

            // An unloaded object is not marked disposed, so a later Dispose after loading still
            // releases its buffers.
            if (!IsLoaded)
                return;

            _IsDisposed = true;

            DisposeAction(new[] { PositionBufferIndex, ColorBufferIndex });
        }
    }
}
