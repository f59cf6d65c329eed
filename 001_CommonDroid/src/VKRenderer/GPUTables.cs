/*
 * Builds and owns per-group lookup tables that the vertex stage reads as storage texel buffers.
 * They hold colours, depths and optional scaled rotations, at bindings 0, 1 and 2 of one
 * descriptor set. StorageBufferWrapper allocates a CPU-to-GPU buffer for each table and writes its
 * descriptor, creating a buffer view when a format is given. It then passes the data to MapMemory.
 * GPUTables releases every wrapper and the descriptor info once, either on Dispose or from the
 * finalizer.
 */
using BimServer.Rendering.DC2;
using Common.Droid.VKRenderer.DVkCore;
using System.Numerics;
using System;
using System.Linq;
using Vulkan;

namespace Common.Droid.VKRenderer
{
	public class GPUTables : IDC2GPU, IDisposable
	{
		private readonly DVkInstance _vulkanInstance;
		internal DescriptorInfo DescriptorInfo;
		private readonly StorageBufferWrapper _colorBuffer;
		private readonly StorageBufferWrapper _depthBuffer;
		private readonly StorageBufferWrapper _scaledRotationsBuffer;
		private bool _isDisposed;

		internal GPUTables(DVkInstance instance, StreamedDataSet depths, StreamedDataSet colors, StreamedDataSet scaledRotations = null)
		{
			_vulkanInstance = instance;

			DescriptorInfo =
				DVkHelpers.CreateDescriptorInfo(instance.Device, VkDescriptorType.StorageTexelBuffer, 3, 1, VkShaderStageFlags.VertexBit);

			// Colours are four 8-bit normalized channels at binding 0; depths at binding 1 are
			// 16-bit unsigned values.
			_colorBuffer = new StorageBufferWrapper(instance, colors.GetData(), VkBufferUsageFlags.StorageTexelBuffer, 
				DescriptorInfo, 0, VkFormat.R8g8b8a8Unorm);
			_depthBuffer = new StorageBufferWrapper(instance, depths.GetData(), VkBufferUsageFlags.StorageTexelBuffer, 
				DescriptorInfo, 1, VkFormat.R16Uint);

			// Only text groups pass scaled rotations; for mesh groups no buffer is written to
			// binding 2.
			if (scaledRotations != null)
			{
				_scaledRotationsBuffer = new StorageBufferWrapper(instance, scaledRotations.GetData(), VkBufferUsageFlags.StorageTexelBuffer, 
					DescriptorInfo, 2, VkFormat.R32g32Sfloat);
			}
		}

		/// <summary>
		/// The finalizer reuses Dispose, and _isDisposed keeps a later explicit or finalizer call
		/// from freeing the buffers twice.
		/// </summary>
		~GPUTables()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (_vulkanInstance == null || _isDisposed) return;
			_isDisposed = true;

			_colorBuffer?.Dispose(_vulkanInstance.Device);
			_depthBuffer?.Dispose(_vulkanInstance.Device);
			_scaledRotationsBuffer?.Dispose(_vulkanInstance.Device);
			DescriptorInfo.Dispose(_vulkanInstance.Device);
		}

		internal static VkDescriptorSetLayout GetDescriptorSetLayout(DVkInstance instance)
		{
			return DVkHelpers.CreateDescriptorSetLayout(instance.Device, VkDescriptorType.StorageTexelBuffer, 3, VkShaderStageFlags.VertexBit);
		}

		internal static VkDescriptorSetLayoutBinding[] GetDescriptorSetLayoutBindings()
		{
			return new[]
			{
				new VkDescriptorSetLayoutBinding
				{
					binding = 0,
					descriptorType = VkDescriptorType.StorageTexelBuffer,
					descriptorCount = 1,
					stageFlags = VkShaderStageFlags.VertexBit
				},
				new VkDescriptorSetLayoutBinding
				{
					binding = 1,
					descriptorType = VkDescriptorType.StorageTexelBuffer,
					descriptorCount = 1,
					stageFlags = VkShaderStageFlags.VertexBit
				},
				new VkDescriptorSetLayoutBinding
				{
					binding = 2,
					descriptorType = VkDescriptorType.StorageTexelBuffer,
					descriptorCount = 1,
					stageFlags = VkShaderStageFlags.VertexBit
				}
			};
		}
	}

	internal class StorageBufferWrapper
	{
		internal VkBufferView BufferView;
		internal AllocatedBuffer Buffer;

		internal unsafe StorageBufferWrapper(DVkInstance instance, byte[] data, VkBufferUsageFlags usageFlags, DescriptorInfo info, uint binding = 0, VkFormat format = VkFormat.Undefined)
		{
			// The buffer is sized exactly to data.Length, and the descriptor covers its whole
			// range from offset 0.
			Buffer = instance.Allocator.CreateVmaBuffer((uint)data.Length, usageFlags, 
				XamVK.VMA.VmaMemoryUsage.CpuToGpu);

			var descriptor = new VkDescriptorBufferInfo
			{
				buffer = Buffer,
				offset = 0,
				range = Buffer.Size
			};

			// Writes into the first set of info, so wrappers that share one DescriptorInfo fill
			// different bindings of the same set.
			var write = new VkWriteDescriptorSet
			{
				sType = VkStructureType.WriteDescriptorSet,
				dstSet = info.Sets.First(),
				dstBinding = binding,
				dstArrayElement = 0,
				descriptorType = info.Type,
				descriptorCount = 1,
				pBufferInfo = &descriptor
			};

			if (format == VkFormat.Undefined) //undefined == buffer backed storage, which doesnt't require a view
			{
				Vulkan.VulkanNative.vkUpdateDescriptorSets(instance.Device, 1, ref write, 0, IntPtr.Zero);

				Buffer.MapMemory(data, instance.Allocator, Buffer.Size);
				return;
			}
			// A given format means a texel buffer. The view supplies the element format, and
			// pTexelBufferView points at it while it is pinned.
			BufferView = DVkHelpers.CreateBufferView(instance.Device, Buffer, format, 0);
			fixed (VkBufferView* bufferView = &BufferView)
			{
				write.pBufferInfo = &descriptor;
				write.pTexelBufferView = bufferView;
				Vulkan.VulkanNative.vkUpdateDescriptorSets(instance.Device, 1, ref write, 0, null);

				Buffer.MapMemory(data, instance.Allocator, Buffer.Size);
			}
		}

		/// <summary>
		/// For buffer-backed storage, BufferView stays a null handle, which vkDestroyBufferView
		/// ignores.
		/// </summary>
		public void Dispose(VkDevice device)
		{
			Buffer.Dispose();
			Vulkan.VulkanNative.vkDestroyBufferView(device, BufferView, IntPtr.Zero);
		}
	}
}
