// Stands in for the enum Vulkan.VkDebugReportFlagsEXT of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	[Flags]
	public enum VkDebugReportFlagsEXT
	{
		None = 0,
		InformationEXT = 0x1,
		WarningEXT = 0x2,
		PerformanceWarningEXT = 0x4,
		ErrorEXT = 0x8,
		DebugEXT = 0x10,
	}
}
