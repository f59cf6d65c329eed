/*
 * Copies host data into Vulkan device memory: each overload maps the memory from offset 0, copies
 * the given number of bytes with Buffer.MemoryCopy, and unmaps it. The memory must be
 * host-mappable and at least that large.
 */
using System;
using Vulkan;

namespace Common.Droid.VKRenderer.DVkCore
{
    public static class MemoryExtensions
    {
        public static unsafe void Set(this VkDeviceMemory memory, VkDevice device, uint size, void* source)
        {
            void* ptr;
            VulkanNative.vkMapMemory(device, memory, 0, size, 0, &ptr);
            Buffer.MemoryCopy(source, ptr, size, size);
            VulkanNative.vkUnmapMemory(device, memory);
        }

        /// <summary>
        /// A bufferSize of 0 means the whole array, for example 256 bytes for a 256-byte array.
        /// </summary>
        public static unsafe void Set(this VkDeviceMemory memory, VkDevice device, byte[] data, uint bufferSize = 0)
        {
            if (bufferSize == 0)
                bufferSize = (uint)data.Length;
            fixed (void* source = data)
            {
                void* ptr;
                VulkanNative.vkMapMemory(device, memory, 0, bufferSize, 0, &ptr);
                Buffer.MemoryCopy(source, ptr, bufferSize, bufferSize);
                VulkanNative.vkUnmapMemory(device, memory);
            }
        }

        public static unsafe void Set(this VkDeviceMemory memory, VkDevice device, float[] data, uint bufferSize = 0)
        {
            // Floats count as 4 bytes each, so a default call with 6 floats maps and copies 24
            // bytes.
            if (bufferSize == 0)
                bufferSize = (uint)(data.Length * 4);
            fixed (void* source = data)
            {
                void* ptr;
                VulkanNative.vkMapMemory(device, memory, 0, bufferSize, 0, &ptr);
                Buffer.MemoryCopy(source, ptr, bufferSize, bufferSize);
                VulkanNative.vkUnmapMemory(device, memory);
            }
        }
    }
}
