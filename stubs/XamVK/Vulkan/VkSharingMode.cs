// Stands in for the enum Vulkan.VkSharingMode of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkSharingMode
	{
		Exclusive = 0,
		Concurrent = 1,
	}
}
