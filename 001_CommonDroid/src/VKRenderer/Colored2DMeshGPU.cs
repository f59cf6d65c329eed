/*
 * Holds the GPU-side data for a 2D colored mesh in one of three forms and records its Vulkan bind
 * and draw commands. Colored2DMeshVk picks a form: if Line is set it defers to Lines, else if
 * Circles is set it defers to Circles, else it binds its own one or two vertex buffers and issues
 * a plain draw. Lines and Circles each upload their points into a CPU-writable storage buffer and
 * write it into their descriptor set, so their pipelines need no vertex input. Lines also builds
 * an index buffer with restart markers. Bind must be recorded before Draw in the same command
 * buffer.
 */
using System;
using System.Linq;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using System.Numerics;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using Float4 = System.Numerics.Vector4;


namespace Common.Droid.VKRenderer
{
    public class Colored2DMeshVk : Colored2DMeshGPU
    {
        public VkPrimitiveTopology Topology;
        /// <summary>
        /// Used only by Dispose to free the descriptor resources of Line and Circles, so it must be
        /// set before Dispose runs.
        /// </summary>
        public VkDevice Device;
        private bool _disposed;
        /// <summary>
        /// Bound at vertex binding 0, where the plain pipeline in DVkColoredMeshProgram reads a
        /// Vector3 position.
        /// </summary>
        public AllocatedBuffer AllocatedBuffer1;
        /// <summary>
        /// Bound at binding 1 when present, matching the Vector4 attribute at location 1 that
        /// non-polygon pipelines declare.
        /// </summary>
        public AllocatedBuffer AllocatedBuffer2;
        public Lines Line;
        public Circles Circles;
        
        public void Bind(VkCommandBuffer commandBuffer, VkPipelineLayout pipelineLayout)
        {
            // Line takes precedence over Circles, and the raw buffers are used only when both are
            // null.
            if (Line != null)
            {
                Line.Bind(commandBuffer, pipelineLayout);
            }
            else if(Circles != null)
            {
                Circles.Bind(commandBuffer, pipelineLayout);
            }
            else
            {
                // Both offsets stay zero, so each buffer is read from its start; offsets[1] serves
                // the second binding.
                ulong[] offsets = new ulong[2];
                VulkanNative.vkCmdBindVertexBuffers(commandBuffer, 0, 1, ref AllocatedBuffer1.Buffer, ref offsets[0]);
                if (AllocatedBuffer2 != VkBuffer.Null)
                {
                    VulkanNative.vkCmdBindVertexBuffers(commandBuffer, 1, 1, ref AllocatedBuffer2.Buffer, ref offsets[1]);
                }
            }
        }

        public void Draw(VkCommandBuffer commandBuffer)
        {
            if (Line != null)
            {
                Line.Draw(commandBuffer);
            }
            else if(Circles != null)
            {
                Circles.Draw(commandBuffer);
            }
            else
            {
                // Non-indexed draw of VertexCount vertices, which come from the base class, as one
                // instance starting at vertex 0.
                VulkanNative.vkCmdDraw(commandBuffer, (uint)VertexCount, 1, 0, 0);
            }
        }

        public override void Dispose()
        {
            if (!_disposed)
            {
                // Set first so that a second call, including the one from the finalizer, does
                // nothing.
                _disposed = true;

                AllocatedBuffer1?.Dispose();
                AllocatedBuffer2?.Dispose();
                Line?.Dispose(Device);
                // The references are cleared after their resources are released, so this mesh no
                // longer reaches them.
                Line = null;
                Circles?.Dispose(Device);
                Circles = null;
            }
        }

        /// <summary>
        /// Calls Dispose from the finalizer when the owner never did, which releases the GPU
        /// buffers on the finalizer thread.
        /// </summary>
        ~Colored2DMeshVk()
        {
            if (!_disposed)
            {
                Dispose();
            }
        }
    }

    /// <summary>
    /// Turns a polyline into a storage buffer of points plus an index buffer, for a triangle-strip
    /// pipeline with primitive restart.
    /// </summary>
    public class Lines
    {
        public AllocatedBuffer Buffer;
        public AllocatedBuffer IndexBuffer;
        public DescriptorInfo DescriptorInfo;
        private readonly uint _vertexCount;

        /// <summary>
        /// Both arrays are read element by element, so closePathIndices, when given, needs at least
        /// as many entries as pointsData. An empty pointsData throws when the array is pinned
        /// below.
        /// </summary>
        public unsafe Lines(DVkInstance instance, in Float3[] pointsData, in int[] closePathIndices = null)
        {
            DescriptorInfo = DVkHelpers.CreateDescriptorInfo(instance.Device, VkDescriptorType.StorageBuffer, 1, 1, VkShaderStageFlags.Vertex);
            
            // Each point is packed into 16 bytes: X, Y and Z are copied unchanged, and W carries
            // the closePathIndices value, or -1 when none is given.
            Float4[] adjusted = new Float4[pointsData.Length];
            for (int i = 0; i < pointsData.Length; i++)
            {
                adjusted[i] = new Float4(
                    pointsData[i].X,
                    pointsData[i].Y,
                    pointsData[i].Z,
                    closePathIndices == null ? -1 : closePathIndices[i]
                );
            }
            _vertexCount = (uint)adjusted.Length;

            // The list starts with the pair for point 0 and gains exactly two entries for each
            // later point, so it always holds 2 × point count entries, which is the count Draw
            // issues. Pair k is either (2k, 2k+1) or two uint.MaxValue restart markers that end
            // the current strip.
            NativeList<uint> indexData = new NativeList<uint> { 0, 1 };
            for (uint i = 1; i < adjusted.Length; i++)
            {
                Float2 prev = new Float2(adjusted[i].X, adjusted[i].Y);
                Float2 curr = new Float2(adjusted[i - 1].X, adjusted[i - 1].Y);
                    // Checks the first entry of the previous pair, so two repeated points in a row
                    // cannot both produce a restart.
                    bool prevClosed = indexData[((i - 1) * 2)] == uint.MaxValue;
                    // Only X and Y are compared. A point whose position repeats the one before it
                    // marks a break in the path.
                    bool xyEqual = prev.Dist(curr) < float.Epsilon;
                    // True only when at least two more points follow and the point two ahead lies
                    // at a different position.
                    bool nextClosedLine = i < adjusted.Length - 2 &&
                                       prev.Dist(new Float2(adjusted[i + 2].X, adjusted[i + 2].Y)) > float.Epsilon;

                    bool canClose = xyEqual && !prevClosed;

                    // Example with five points (0,0),(1,0),(1,0),(2,0),(3,0). At i=2 the point
                    // repeats point 1, the previous pair is (2,3), and point 4 differs, so the
                    // pair becomes two restart markers. The result is 0,1,2,3,MAX,MAX,6,7,8,9. A
                    // repeat at the last point becomes restart markers in the same way.
                    if (i == adjusted.Length - 1 && canClose)
                    {
                        indexData.Add(uint.MaxValue);
                        indexData.Add(uint.MaxValue);
                    }
                    else if (nextClosedLine && canClose)
                    {
                        indexData.Add(uint.MaxValue);
                        indexData.Add(uint.MaxValue);
                    }
                    else
                    {
                        indexData.Add(i * 2);
                        indexData.Add(i * 2 + 1);
                    }
            }
            // The sizes are point count × 16 bytes and index count × 4 bytes, and CpuToGpu memory
            // lets the CPU write both buffers.
            Buffer = instance.Allocator.CreateVmaBuffer((uint)(adjusted.Length) * (uint)sizeof(Float4), VkBufferUsageFlags.StorageBuffer, global::XamVK.VMA.VmaMemoryUsage.CpuToGpu);
            IndexBuffer = instance.Allocator.CreateVmaBuffer(indexData.Count * sizeof(uint), VkBufferUsageFlags.IndexBuffer, global::XamVK.VMA.VmaMemoryUsage.CpuToGpu);

            // The descriptor covers the whole point buffer. It is written to binding 0 of the set
            // that Bind later binds as set 0.
            var descriptorInfo = new VkDescriptorBufferInfo
            {
                buffer = Buffer,
                offset = 0,
                range = Buffer.Size
            };
            VkWriteDescriptorSet writeDescriptorSet = new VkWriteDescriptorSet
            {
                sType = VkStructureType.WriteDescriptorSet,
                dstSet = DescriptorInfo.Sets.First(),
                dstBinding = 0,
                dstArrayElement = 0,
                descriptorType = DescriptorInfo.Type,
                descriptorCount = 1,
                pBufferInfo = &descriptorInfo
            };
            VulkanNative.vkUpdateDescriptorSets(instance.Device, 1, ref writeDescriptorSet, 0, IntPtr.Zero);
            
            // The arrays are pinned only for the MapMemory calls, each of which receives its
            // buffer's full size.
            fixed (Float4* ptr = &adjusted[0])
            {
                Buffer.MapMemory(ptr, (IntPtr)instance.Allocator, Buffer.Size);
            }
            fixed (uint* ptr = &indexData[0])
            {
                IndexBuffer.MapMemory(ptr, (IntPtr)instance.Allocator, IndexBuffer.Size);
            }

            indexData.Dispose();
        }

        /// <summary>
        /// Binds the 32-bit index buffer and the point descriptor set. No vertex buffer is bound
        /// because the line pipeline declares no vertex input.
        /// </summary>
        public void Bind(VkCommandBuffer commandBuffer, VkPipelineLayout pipelineLayout)
        {
            VulkanNative.vkCmdBindIndexBuffer(commandBuffer, IndexBuffer.Buffer, 0, VkIndexType.Uint32);
            VulkanNative.vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout, 0, 1, ref DescriptorInfo.Sets[0], 0, IntPtr.Zero);
        }
        
        public void Draw(VkCommandBuffer commandBuffer)
        {
            // _vertexCount × 2 equals the length of the index list built in the constructor.
            VulkanNative.vkCmdDrawIndexed(commandBuffer, _vertexCount * 2, 1, 0, 0, 0);
        }

        public void Dispose(VkDevice device)
        {
            Buffer.Dispose();
            IndexBuffer.Dispose();
            DescriptorInfo.Dispose(device);
        }
    }

    /// <summary>
    /// Uploads a set of 2D points as a storage buffer; each point is expanded to six vertices when
    /// drawn.
    /// </summary>
    public class Circles
    {
        public AllocatedBuffer Buffer;
        public DescriptorInfo DescriptorInfo;
        private readonly uint _vertexCount;

        public unsafe Circles(DVkInstance instance, in Float2[] pointsData)
        {
            DescriptorInfo = DVkHelpers.CreateDescriptorInfo(instance.Device, VkDescriptorType.StorageBuffer, 1, 1, VkShaderStageFlags.Vertex);

            Float4[] adjusted = new Float4[pointsData.Length];
            for (int i = 0; i < pointsData.Length; i++)
            {
                // Z and W are fixed at 1, and only X and Y come from the input.
                adjusted[i] = new Float4(
                    pointsData[i].X,
                    pointsData[i].Y,
                    1,
                    1
                );
            }

            _vertexCount = (uint)adjusted.Length;

            Buffer = instance.Allocator.CreateVmaBuffer((uint)(adjusted.Length) * (uint)sizeof(Float4), VkBufferUsageFlags.StorageBuffer, global::XamVK.VMA.VmaMemoryUsage.CpuToGpu);

            var descriptorInfo = new VkDescriptorBufferInfo
            {
                buffer = Buffer,
                offset = 0,
                range = Buffer.Size
            };
            VkWriteDescriptorSet writeDescriptorSet = new VkWriteDescriptorSet
            {
                sType = VkStructureType.WriteDescriptorSet,
                dstSet = DescriptorInfo.Sets.First(),
                dstBinding = 0,
                dstArrayElement = 0,
                descriptorType = DescriptorInfo.Type,
                descriptorCount = 1,
                pBufferInfo = &descriptorInfo
            };
            VulkanNative.vkUpdateDescriptorSets(instance.Device, 1, ref writeDescriptorSet, 0, IntPtr.Zero);

            // As in Lines, an empty point array throws when it is pinned.
            fixed (Float4* ptr = &adjusted[0])
            {
                Buffer.MapMemory(ptr, (IntPtr)instance.Allocator, Buffer.Size);
            }
        }

        public void Bind(VkCommandBuffer commandBuffer, VkPipelineLayout pipelineLayout)
        {
            VulkanNative.vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout, 0, 1, ref DescriptorInfo.Sets[0], 0, IntPtr.Zero);
        }

        public void Draw(VkCommandBuffer commandBuffer)
        {
            // Six vertices per point make two triangles under the circle pipeline's triangle-list
            // topology; 3 points give 18 vertices and 6 triangles. No vertex buffer is bound, so
            // the per-point data reaches the shader only through the storage-buffer descriptor.
            VulkanNative.vkCmdDraw(commandBuffer, _vertexCount * 6, 1, 0, 0);
        }

        public void Dispose(VkDevice device)
        {
            Buffer.Dispose();
            DescriptorInfo.Dispose(device);
        }
    }
}
