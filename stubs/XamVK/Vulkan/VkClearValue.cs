// Stands in for the union Vulkan.VkClearValue of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;
using System.Runtime.InteropServices;

namespace Vulkan
{
	[StructLayout(LayoutKind.Explicit)]
	public partial struct VkClearValue
	{
		[FieldOffset(0)] public VkClearColorValue color;
		[FieldOffset(0)] public VkClearDepthStencilValue depthStencil;
	}
}
