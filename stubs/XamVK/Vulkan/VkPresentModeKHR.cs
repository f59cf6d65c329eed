// Stands in for the enum Vulkan.VkPresentModeKHR of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkPresentModeKHR
	{
		ImmediateKHR = 0,
		MailboxKHR = 1,
		FifoKHR = 2,
		FifoRelaxedKHR = 3,
	}
}
