// Stands in for the enum Vulkan.VkShaderStageFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkShaderStageFlags
	{
		None = 0,
		Vertex = 0x1,
		TessellationControl = 0x2,
		TessellationEvaluation = 0x4,
		Geometry = 0x8,
		Fragment = 0x10,
		Compute = 0x20,
		AllGraphics = 0x1F,
		All = 0x7FFFFFFF,
		VertexBit = Vertex,
		FragmentBit = Fragment,
		VK_SHADER_STAGE_VERTEX_BIT = Vertex,
		VK_SHADER_STAGE_FRAGMENT_BIT = Fragment,
	}
}
