// Stands in for the handle Vulkan.VkImage of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkImage : IEquatable<VkImage>
	{
		public readonly ulong Handle;

		public VkImage(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkImage Null => new VkImage(0);

		public static implicit operator VkImage(ulong handle) => new VkImage(handle);
		public static bool operator ==(VkImage left, VkImage right) => left.Handle == right.Handle;
		public static bool operator !=(VkImage left, VkImage right) => left.Handle != right.Handle;
		public static bool operator ==(VkImage left, ulong right) => left.Handle == right;
		public static bool operator !=(VkImage left, ulong right) => left.Handle != right;
		public bool Equals(VkImage h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkImage h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
