// Stands in for the enum Vulkan.VkPrimitiveTopology of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkPrimitiveTopology
	{
		PointList = 0,
		LineList = 1,
		LineStrip = 2,
		TriangleList = 3,
		TriangleStrip = 4,
		TriangleFan = 5,
		VK_PRIMITIVE_TOPOLOGY_POINT_LIST = PointList,
		VK_PRIMITIVE_TOPOLOGY_LINE_LIST = LineList,
		VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST = TriangleList,
		VK_PRIMITIVE_TOPOLOGY_TRIANGLE_STRIP = TriangleStrip,
	}
}
