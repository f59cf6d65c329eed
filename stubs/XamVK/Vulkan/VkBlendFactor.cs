// Stands in for the enum Vulkan.VkBlendFactor of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkBlendFactor
	{
		Zero = 0,
		One = 1,
		SrcColor = 2,
		OneMinusSrcColor = 3,
		DstColor = 4,
		OneMinusDstColor = 5,
		SrcAlpha = 6,
		OneMinusSrcAlpha = 7,
		DstAlpha = 8,
		OneMinusDstAlpha = 9,
		VK_BLEND_FACTOR_ZERO = Zero,
		VK_BLEND_FACTOR_ONE = One,
		VK_BLEND_FACTOR_SRC_ALPHA = SrcAlpha,
		VK_BLEND_FACTOR_ONE_MINUS_SRC_ALPHA = OneMinusSrcAlpha,
	}
}
