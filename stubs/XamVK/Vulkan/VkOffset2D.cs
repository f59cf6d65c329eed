// Stands in for the struct Vulkan.VkOffset2D of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkOffset2D
	{
		public int x;
		public int y;

		public VkOffset2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static VkOffset2D Zero => new VkOffset2D(0, 0);
	}
}
