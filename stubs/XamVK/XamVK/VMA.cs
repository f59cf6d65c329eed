// Stands in for XamVK.VMA, the binding of the Vulkan Memory Allocator (VMA) in XamVK. This machine has no Vulkan
// driver, so no allocator can be created: creating one fails, and the calls that need one hand back nothing.
using System;
using Vulkan;

namespace XamVK
{
	public static class VMA
	{
		private const VkResult s_noDevice = VkResult.ErrorInitializationFailed;

		public enum VmaMemoryUsage
		{
			Unknown = 0,
			GpuOnly = 1,
			CpuOnly = 2,
			CpuToGpu = 3,
			GpuToCpu = 4,
			CpuCopy = 5,
			GpuLazilyAllocated = 6,
			VMA_MEMORY_USAGE_UNKNOWN = Unknown,
			VMA_MEMORY_USAGE_GPU_ONLY = GpuOnly,
			VMA_MEMORY_USAGE_CPU_ONLY = CpuOnly,
			VMA_MEMORY_USAGE_CPU_TO_GPU = CpuToGpu,
			VMA_MEMORY_USAGE_GPU_TO_CPU = GpuToCpu,
			VMA_MEMORY_USAGE_CPU_COPY = CpuCopy,
			VMA_MEMORY_USAGE_GPU_LAZILY_ALLOCATED = GpuLazilyAllocated,
		}

		public struct VmaVulkanFunctions
		{
			public IntPtr vkGetInstanceProcAddr;
			public IntPtr vkGetDeviceProcAddr;
		}

		public struct VmaAllocatorCreateInfo
		{
			public uint flags;
			public IntPtr physicalDevice;
			public IntPtr device;
			public ulong preferredLargeHeapBlockSize;
			public IntPtr pAllocationCallbacks;
			public IntPtr pDeviceMemoryCallbacks;
			public IntPtr pHeapSizeLimit;
			public IntPtr pVulkanFunctions;
			public IntPtr instance;
			public uint vulkanApiVersion;
		}

		public struct VmaAllocationCreateInfo
		{
			public uint flags;
			public VmaMemoryUsage usage;
			public VkMemoryPropertyFlags requiredFlags;
			public VkMemoryPropertyFlags preferredFlags;
			public uint memoryTypeBits;
			public IntPtr pool;
			public IntPtr pUserData;
			public float priority;
		}

		/// <summary>
		/// Always fails with ErrorInitializationFailed and gives a zero handle, unlike VMA, which
		/// creates an allocator for a valid device.
		/// </summary>
		public static VkResult vmaCreateAllocator(in VmaAllocatorCreateInfo pCreateInfo, out IntPtr pAllocator)
		{
			pAllocator = IntPtr.Zero;
			return s_noDevice;
		}

		/// <summary>
		/// Does nothing, unlike VMA, which frees the allocator.
		/// </summary>
		public static void vmaDestroyAllocator(IntPtr allocator)
		{
		}

		public static VkResult vmaCreateBuffer(IntPtr allocator, IntPtr pBufferCreateInfo, in VmaAllocationCreateInfo pAllocationCreateInfo,
			out IntPtr pBuffer, out IntPtr pAllocation, IntPtr pAllocationInfo)
		{
			pBuffer = IntPtr.Zero;
			pAllocation = IntPtr.Zero;
			return s_noDevice;
		}

		public static void vmaDestroyBuffer(IntPtr allocator, IntPtr buffer, IntPtr allocation)
		{
		}

		public static VkResult vmaCreateImage(IntPtr allocator, IntPtr pImageCreateInfo, in VmaAllocationCreateInfo pAllocationCreateInfo,
			out ulong pImage, out IntPtr pAllocation, IntPtr pAllocationInfo)
		{
			pImage = 0;
			pAllocation = IntPtr.Zero;
			return s_noDevice;
		}

		public static void vmaDestroyImage(IntPtr allocator, ulong image, IntPtr allocation)
		{
		}

		/// <summary>
		/// Writes a zero pointer into ppData[0] and maps nothing, where VMA maps the allocation's
		/// memory and hands back its address.
		/// </summary>
		public static VkResult vmaMapMemory(IntPtr allocator, IntPtr allocation, IntPtr[] ppData)
		{
			ppData[0] = IntPtr.Zero;
			return s_noDevice;
		}

		public static void vmaUnmapMemory(IntPtr allocator, IntPtr allocation)
		{
		}
	}
}
