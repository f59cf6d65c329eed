// Stands in for the enum Vulkan.VkBufferUsageFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkBufferUsageFlags
	{
		None = 0,
		TransferSrc = 0x1,
		TransferDst = 0x2,
		UniformTexelBuffer = 0x4,
		StorageTexelBuffer = 0x8,
		UniformBuffer = 0x10,
		StorageBuffer = 0x20,
		IndexBuffer = 0x40,
		VertexBuffer = 0x80,
		IndirectBuffer = 0x100,
		VK_BUFFER_USAGE_VERTEX_BUFFER_BIT = VertexBuffer,
	}
}
