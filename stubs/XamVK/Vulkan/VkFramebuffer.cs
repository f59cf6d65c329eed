// Stands in for the handle Vulkan.VkFramebuffer of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkFramebuffer : IEquatable<VkFramebuffer>
	{
		public readonly ulong Handle;

		public VkFramebuffer(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkFramebuffer Null => new VkFramebuffer(0);

		public static implicit operator VkFramebuffer(ulong handle) => new VkFramebuffer(handle);
		public static bool operator ==(VkFramebuffer left, VkFramebuffer right) => left.Handle == right.Handle;
		public static bool operator !=(VkFramebuffer left, VkFramebuffer right) => left.Handle != right.Handle;
		public static bool operator ==(VkFramebuffer left, ulong right) => left.Handle == right;
		public static bool operator !=(VkFramebuffer left, ulong right) => left.Handle != right;
		public bool Equals(VkFramebuffer h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkFramebuffer h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
