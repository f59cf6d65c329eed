// Stands in for the handle Vulkan.VkRenderPass of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkRenderPass : IEquatable<VkRenderPass>
	{
		public readonly ulong Handle;

		public VkRenderPass(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkRenderPass Null => new VkRenderPass(0);

		public static implicit operator VkRenderPass(ulong handle) => new VkRenderPass(handle);
		public static bool operator ==(VkRenderPass left, VkRenderPass right) => left.Handle == right.Handle;
		public static bool operator !=(VkRenderPass left, VkRenderPass right) => left.Handle != right.Handle;
		public static bool operator ==(VkRenderPass left, ulong right) => left.Handle == right;
		public static bool operator !=(VkRenderPass left, ulong right) => left.Handle != right;
		public bool Equals(VkRenderPass h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkRenderPass h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
