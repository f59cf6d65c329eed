// Stands in for the enum Vulkan.VkCullModeFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkCullModeFlags
	{
		None = 0,
		Front = 0x1,
		Back = 0x2,
		FrontAndBack = 0x3,
	}
}
