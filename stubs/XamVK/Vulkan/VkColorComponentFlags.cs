// Stands in for the enum Vulkan.VkColorComponentFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkColorComponentFlags
	{
		None = 0,
		R = 0x1,
		G = 0x2,
		B = 0x4,
		A = 0x8,
		VK_COLOR_COMPONENT_R_BIT = R,
		VK_COLOR_COMPONENT_G_BIT = G,
		VK_COLOR_COMPONENT_B_BIT = B,
		VK_COLOR_COMPONENT_A_BIT = A,
	}
}
