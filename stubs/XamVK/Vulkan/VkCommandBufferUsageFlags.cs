// Stands in for the enum Vulkan.VkCommandBufferUsageFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkCommandBufferUsageFlags
	{
		None = 0,
		OneTimeSubmit = 0x1,
		RenderPassContinue = 0x2,
		SimultaneousUse = 0x4,
	}
}
