// Stands in for the struct Vulkan.VkExtensionProperties of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public unsafe partial struct VkExtensionProperties
	{
		public fixed byte extensionName[256];
		public uint specVersion;
	}
}
