// Stands in for the struct Vulkan.VkAttachmentReference of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkAttachmentReference
	{
		public uint attachment;
		public VkImageLayout layout;
	}
}
