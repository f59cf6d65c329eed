// Stands in for the enum Vulkan.VkFenceCreateFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkFenceCreateFlags
	{
		None = 0,
		Signaled = 0x1,
	}
}
