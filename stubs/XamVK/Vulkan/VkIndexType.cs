// Stands in for the enum Vulkan.VkIndexType of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkIndexType
	{
		Uint16 = 0,
		Uint32 = 1,
	}
}
