// Stands in for the enum Vulkan.VkImageType of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkImageType
	{
		Image1D = 0,
		Image2D = 1,
		Image3D = 2,
	}
}
