// Stands in for the enum Vulkan.VkSampleCountFlags of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkSampleCountFlags
	{
		None = 0,
		Count1 = 0x1,
		Count2 = 0x2,
		Count4 = 0x4,
		Count8 = 0x8,
		Count16 = 0x10,
		Count32 = 0x20,
		Count64 = 0x40,
		Count1Bit = Count1,
		SampleCount1 = Count1,
		SampleCount4 = Count4,
		_4 = Count4,
	}
}
