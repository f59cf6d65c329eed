// Stands in for the struct Vulkan.VkOffset3D of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkOffset3D
	{
		public int x;
		public int y;
		public int z;
	}
}
