// Stands in for the enum Vulkan.VkCompositeAlphaFlagsKHR of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkCompositeAlphaFlagsKHR
	{
		None = 0,
		OpaqueKHR = 0x1,
		PreMultipliedKHR = 0x2,
		PostMultipliedKHR = 0x4,
		InheritKHR = 0x8,
	}
}
