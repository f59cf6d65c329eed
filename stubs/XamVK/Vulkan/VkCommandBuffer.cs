// Stands in for the handle Vulkan.VkCommandBuffer of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkCommandBuffer : IEquatable<VkCommandBuffer>
	{
		public readonly IntPtr Handle;

		public VkCommandBuffer(IntPtr existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkCommandBuffer Null => new VkCommandBuffer(IntPtr.Zero);

		public static implicit operator VkCommandBuffer(IntPtr handle) => new VkCommandBuffer(handle);
		public static bool operator ==(VkCommandBuffer left, VkCommandBuffer right) => left.Handle == right.Handle;
		public static bool operator !=(VkCommandBuffer left, VkCommandBuffer right) => left.Handle != right.Handle;
		public static bool operator ==(VkCommandBuffer left, IntPtr right) => left.Handle == right;
		public static bool operator !=(VkCommandBuffer left, IntPtr right) => left.Handle != right;
		public bool Equals(VkCommandBuffer h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkCommandBuffer h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
