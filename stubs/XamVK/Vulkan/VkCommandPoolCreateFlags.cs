// Stands in for the enum Vulkan.VkCommandPoolCreateFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkCommandPoolCreateFlags
	{
		None = 0,
		Transient = 0x1,
		ResetCommandBuffer = 0x2,
	}
}
