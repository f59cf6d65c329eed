// Stands in for the enum Vulkan.VkSurfaceTransformFlagsKHR of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkSurfaceTransformFlagsKHR
	{
		None = 0,
		IdentityKHR = 0x1,
		Rotate90KHR = 0x2,
		Rotate180KHR = 0x4,
		Rotate270KHR = 0x8,
		HorizontalMirrorKHR = 0x10,
		InheritKHR = 0x100,
		Identity = IdentityKHR,
		Rotate90 = Rotate90KHR,
		Rotate180 = Rotate180KHR,
		Rotate270 = Rotate270KHR,
	}
}
