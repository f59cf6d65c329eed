// Stands in for the struct Vulkan.VkPhysicalDeviceLimits of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkPhysicalDeviceLimits
	{
		public uint maxImageDimension1D;
		public float timestampPeriod;
		public uint maxImageDimension2D;
		public uint maxPushConstantsSize;
		public uint maxMemoryAllocationCount;
		public uint maxBoundDescriptorSets;
		public ulong minStorageBufferOffsetAlignment;
		public ulong minTexelBufferOffsetAlignment;
		public VkSampleCountFlags framebufferColorSampleCounts;
		public VkSampleCountFlags framebufferDepthSampleCounts;
		public VkSampleCountFlags framebufferStencilSampleCounts;
	}
}
