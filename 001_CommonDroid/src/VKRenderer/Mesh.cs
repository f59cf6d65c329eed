/*
 * Base class for the drawable GPU meshes. It owns their CPU-to-GPU buffers, adding one per
 * SetupBuffer call, so subclasses address them by call order in Draw. Disposal, explicit or from
 * the finalizer, waits for the device queues to idle and then frees every buffer once.
 */
using BimServer.Rendering.DC2;
using Common.Droid.VKRenderer.DVkCore;
using System;
using System.Collections.Generic;
using Vulkan;

namespace Common.Droid.VKRenderer
{
	internal abstract class Mesh : IDC2GPU, IDisposable
	{
		internal List<AllocatedBuffer> AllocatedBuffers = new List<AllocatedBuffer>();
		internal DVkInstance VulkanInstance;
		internal bool IsDisposed;
		internal int InstanceCount;
		internal uint IndexCount;

		internal Mesh(DVkInstance instance)
		{
			VulkanInstance = instance;
		}

		internal abstract void Draw(VkCommandBuffer cmdBuffer);

		~Mesh()
		{
			Dispose();
		}

		/// <summary>
		/// The buffer size equals data.Length, and the data goes to MapMemory right after
		/// allocation.
		/// </summary>
		internal void SetupBuffer(byte[] data, VkBufferUsageFlags usageFlags)
		{
			AllocatedBuffer buff = VulkanInstance.Allocator.CreateVmaBuffer((uint)data.Length, usageFlags, 
				XamVK.VMA.VmaMemoryUsage.CpuToGpu);
			buff.MapMemory(data, VulkanInstance.Allocator, 0);
			AllocatedBuffers.Add(buff);
		}

		public virtual void Dispose()
		{
			if (VulkanInstance == null || IsDisposed) return;

			IsDisposed = true;
			VulkanInstance.Device.WaitForQueuesToIdle();
			foreach (var buffer in AllocatedBuffers)
			{
				buffer.Dispose();
			}
		}
	}
}
