// Stands in for the struct Vulkan.VkClearDepthStencilValue of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkClearDepthStencilValue
	{
		public float depth;
		public uint stencil;

		public VkClearDepthStencilValue(float depth, uint stencil)
		{
			this.depth = depth;
			this.stencil = stencil;
		}
	}
}
