// Stands in for the enum Vulkan.VkPipelineBindPoint of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkPipelineBindPoint
	{
		Graphics = 0,
		Compute = 1,
		VK_PIPELINE_BIND_POINT_GRAPHICS = Graphics,
	}
}
