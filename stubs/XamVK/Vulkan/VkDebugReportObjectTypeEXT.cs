// Stands in for the enum Vulkan.VkDebugReportObjectTypeEXT of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkDebugReportObjectTypeEXT
	{
		UnknownEXT = 0,
		InstanceEXT = 1,
		PhysicalDeviceEXT = 2,
		DeviceEXT = 3,
		QueueEXT = 4,
	}
}
