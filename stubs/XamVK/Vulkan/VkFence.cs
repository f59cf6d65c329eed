// Stands in for the handle Vulkan.VkFence of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkFence : IEquatable<VkFence>
	{
		public readonly ulong Handle;

		public VkFence(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkFence Null => new VkFence(0);

		public static implicit operator VkFence(ulong handle) => new VkFence(handle);
		public static bool operator ==(VkFence left, VkFence right) => left.Handle == right.Handle;
		public static bool operator !=(VkFence left, VkFence right) => left.Handle != right.Handle;
		public static bool operator ==(VkFence left, ulong right) => left.Handle == right;
		public static bool operator !=(VkFence left, ulong right) => left.Handle != right;
		public bool Equals(VkFence h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkFence h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
