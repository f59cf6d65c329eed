// Stands in for the handle Vulkan.VkQueryPool of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkQueryPool : IEquatable<VkQueryPool>
	{
		public readonly ulong Handle;

		public VkQueryPool(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkQueryPool Null => new VkQueryPool(0);

		public static implicit operator VkQueryPool(ulong handle) => new VkQueryPool(handle);
		public static bool operator ==(VkQueryPool left, VkQueryPool right) => left.Handle == right.Handle;
		public static bool operator !=(VkQueryPool left, VkQueryPool right) => left.Handle != right.Handle;
		public static bool operator ==(VkQueryPool left, ulong right) => left.Handle == right;
		public static bool operator !=(VkQueryPool left, ulong right) => left.Handle != right;
		public bool Equals(VkQueryPool h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkQueryPool h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
