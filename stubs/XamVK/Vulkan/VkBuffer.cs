// Stands in for the handle Vulkan.VkBuffer of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkBuffer : IEquatable<VkBuffer>
	{
		public readonly ulong Handle;

		public VkBuffer(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkBuffer Null => new VkBuffer(0);

		public static implicit operator VkBuffer(ulong handle) => new VkBuffer(handle);
		public static bool operator ==(VkBuffer left, VkBuffer right) => left.Handle == right.Handle;
		public static bool operator !=(VkBuffer left, VkBuffer right) => left.Handle != right.Handle;
		public static bool operator ==(VkBuffer left, ulong right) => left.Handle == right;
		public static bool operator !=(VkBuffer left, ulong right) => left.Handle != right;
		public bool Equals(VkBuffer h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkBuffer h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
