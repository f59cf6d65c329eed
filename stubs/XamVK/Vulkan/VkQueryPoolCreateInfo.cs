// Stands in for the struct Vulkan.VkQueryPoolCreateInfo of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public unsafe partial struct VkQueryPoolCreateInfo
	{
		public VkStructureType sType;
		public void* pNext;
		public uint flags;
		public VkQueryType queryType;
		public uint queryCount;
		public uint pipelineStatistics;
	}
}
