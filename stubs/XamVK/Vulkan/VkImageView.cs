// Stands in for the handle Vulkan.VkImageView of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkImageView : IEquatable<VkImageView>
	{
		public readonly ulong Handle;

		public VkImageView(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkImageView Null => new VkImageView(0);

		public static implicit operator VkImageView(ulong handle) => new VkImageView(handle);
		public static bool operator ==(VkImageView left, VkImageView right) => left.Handle == right.Handle;
		public static bool operator !=(VkImageView left, VkImageView right) => left.Handle != right.Handle;
		public static bool operator ==(VkImageView left, ulong right) => left.Handle == right;
		public static bool operator !=(VkImageView left, ulong right) => left.Handle != right;
		public bool Equals(VkImageView h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkImageView h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
