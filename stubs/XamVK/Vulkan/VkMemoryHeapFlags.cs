// Stands in for the enum Vulkan.VkMemoryHeapFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkMemoryHeapFlags
	{
		None = 0,
		DeviceLocal = 0x1,
	}
}
