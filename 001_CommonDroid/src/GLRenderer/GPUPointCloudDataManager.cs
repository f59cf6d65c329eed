/*
 * Moves point cloud data to the GPU in two steps, so that loading threads never issue GL calls
 * themselves. EnqueueTransfer copies incoming bytes into a pooled array and queues it.
 * EnqueueDeletion queues buffer names to delete. ExecuteTransfers and ExecuteDeletions must then
 * run on the thread that owns the GL context; they drain the queues, creating or deleting GL
 * buffers, and can be capped per call. Each packet holds 6 bytes of position data per point,
 * followed by any color bytes. Dispose stops all later work and hands queued arrays back to the
 * pool.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using BimServer.Rendering.PointClouds;
using BimServer.Rendering.PointClouds.Loading;
using OpenTK.Graphics.ES20;
using GL = OpenTK.Graphics.ES20.GL;

namespace Common.Droid.GLRenderer
{
    class GPUPointCloudDataManager : IDisposable
    {
        /// <summary>
        /// A single pool is shared by every instance; it serves arrays up to the maximum
        /// decompressed packet size and keeps at most 20 arrays per size bucket.
        /// </summary>
        static ArrayPool<byte> Pool = ArrayPool<byte>.Create(PointCloudPacketUtilities.MaxDecompressedFileSize, 20);

        readonly ConcurrentQueue<(byte[] bytes, int length, GPUBuffer gpuBuffer)> PendingTransfers = new ConcurrentQueue<(byte[] bytes, int length, GPUBuffer gpuBuffer)>();
        readonly ConcurrentQueue<int> PendingDeletions = new ConcurrentQueue<int>();
        bool IsDisposed;


        public void EnqueueTransfer(byte[] bytes, int length, GPUBuffer gpuBuffer)
        {
            // Must make a copy because the reading thread will soon overwrite the bytes
            if (IsDisposed)
                return;



            // Position data takes the first PointCount * 6 bytes and the rest is color. For
            // example, 1000 points in 9000 bytes leaves 3000 color bytes, which is 3 per point.
            var colorByteCount = length - gpuBuffer.PointCount * 6;
            var colorByteCountPerPoint = colorByteCount / gpuBuffer.PointCount;

            // Rent may return a larger array than requested; only the first length bytes are
            // meaningful.
            var rentedBuffer = Pool.Rent(gpuBuffer.PointCount * (6 + colorByteCountPerPoint));
            Buffer.BlockCopy(bytes, 0, rentedBuffer, 0, length);
            PendingTransfers.Enqueue( (rentedBuffer, length, gpuBuffer));
        }

        public void EnqueueDeletion(int[] bufferHandles)
        {
            if (IsDisposed)
                return;

            foreach (var handle in bufferHandles)
                PendingDeletions.Enqueue(handle);
        }


        /// <summary>
        /// The count argument limits how many packets are uploaded in one call, so a frame can
        /// spread the work over several calls.
        /// </summary>
        public unsafe void ExecuteTransfers(int count = int.MaxValue)
        {
            if (IsDisposed)
                return;

            while (count > 0 && !PendingTransfers.IsEmpty)
            {
                // If another consumer took the item between the emptiness check and the dequeue,
                // the loop simply checks again.
                if (!PendingTransfers.TryDequeue(out var transfer))
                    continue;

                var (bytes, length, gpuBuffer) = transfer;
                // A transfer without a target buffer ends the whole call; any remaining transfers
                // stay queued for a later call.
                if (gpuBuffer?.Buffer == null)
                    return;

                var gpuPoints = (GPUPoints)gpuBuffer.Buffer;
                var indices = new int[2];
                // Generates two buffer names into the array by passing a reference to its first
                // element.
                GL.GenBuffers(2, out indices[0]);
                gpuPoints.PositionBufferIndex = indices[0];
                gpuPoints.ColorBufferIndex = indices[1];

                GL.BindBuffer(BufferTarget.ArrayBuffer, gpuPoints.PositionBufferIndex);
                fixed (byte* pData = bytes)
                {
                    GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(gpuBuffer.PointCount * (3 * 2)), new IntPtr(pData), BufferUsage.StaticDraw);
                    GLHelper.GLErrorCheck();
                }

                var colorByteCount = length - gpuBuffer.PointCount * (3 * 2);
                var colorByteCountPerPoint = colorByteCount / gpuBuffer.PointCount;
                // The color buffer is filled only when color bytes are present; otherwise its
                // generated name stays without data.
                if (colorByteCountPerPoint > 0)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, gpuPoints.ColorBufferIndex);
                    var colors = bytes.AsMemory().Slice(gpuBuffer.PointCount * 6);
                    fixed (byte* pData = &colors.Span.GetPinnableReference())
                    {
                        GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(gpuBuffer.PointCount * colorByteCountPerPoint), new IntPtr(pData), BufferUsage.StaticDraw);
                        GLHelper.GLErrorCheck();
                    }
                }
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                // The array goes back to the pool only after BufferData has copied its contents
                // into GL.
                Pool.Return(bytes);
                count--;
            }
        }

        public void ExecuteDeletions(int count = int.MaxValue)
        {
            if (IsDisposed)
                return;

            while (count > 0 && !PendingDeletions.IsEmpty)
            {
                if (!PendingDeletions.TryDequeue(out var handle))
                    continue;

                // Deletes one handle per iteration, so count is measured in buffer names, not in
                // point objects.
                GL.DeleteBuffers(1, new[] { handle });
                GLHelper.GLErrorCheck();
                count--;
            }
        }

        public void Dispose()
        {
            // Set first so that every enqueue and execute method returns early from now on.
            IsDisposed = true;

            //Dispose of rented bytes
            while (!PendingTransfers.IsEmpty)
            {
                if (!PendingTransfers.TryDequeue(out var transfer))
                    continue;

                var (bytes, length, gpuBuffer) = transfer;
                Pool.Return(bytes);
            }
        }
    }
}
