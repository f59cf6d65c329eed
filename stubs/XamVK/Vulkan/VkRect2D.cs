// Stands in for the struct Vulkan.VkRect2D of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkRect2D
	{
		public VkOffset2D offset;
		public VkExtent2D extent;

		public VkRect2D(VkOffset2D offset, VkExtent2D extent)
		{
			this.offset = offset;
			this.extent = extent;
		}

		public VkRect2D(VkExtent2D extent) : this(VkOffset2D.Zero, extent)
		{
		}

		public VkRect2D(int x, int y, uint width, uint height) : this(new VkOffset2D(x, y), new VkExtent2D(width, height))
		{
		}
	}
}
