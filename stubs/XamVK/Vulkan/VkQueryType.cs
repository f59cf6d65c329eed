// Stands in for the enum Vulkan.VkQueryType of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkQueryType
	{
		Occlusion = 0,
		PipelineStatistics = 1,
		Timestamp = 2,
	}
}
