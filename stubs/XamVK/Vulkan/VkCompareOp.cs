// Stands in for the enum Vulkan.VkCompareOp of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkCompareOp
	{
		Never = 0,
		Less = 1,
		Equal = 2,
		LessOrEqual = 3,
		Greater = 4,
		NotEqual = 5,
		GreaterOrEqual = 6,
		Always = 7,
		VK_COMPARE_OP_LESS_OR_EQUAL = LessOrEqual,
		VK_COMPARE_OP_ALWAYS = Always,
	}
}
