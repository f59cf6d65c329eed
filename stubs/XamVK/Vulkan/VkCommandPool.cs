// Stands in for the handle Vulkan.VkCommandPool of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkCommandPool : IEquatable<VkCommandPool>
	{
		public readonly ulong Handle;

		public VkCommandPool(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkCommandPool Null => new VkCommandPool(0);

		public static implicit operator VkCommandPool(ulong handle) => new VkCommandPool(handle);
		public static bool operator ==(VkCommandPool left, VkCommandPool right) => left.Handle == right.Handle;
		public static bool operator !=(VkCommandPool left, VkCommandPool right) => left.Handle != right.Handle;
		public static bool operator ==(VkCommandPool left, ulong right) => left.Handle == right;
		public static bool operator !=(VkCommandPool left, ulong right) => left.Handle != right;
		public bool Equals(VkCommandPool h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkCommandPool h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
