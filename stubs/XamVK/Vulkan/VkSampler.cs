// Stands in for the handle Vulkan.VkSampler of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkSampler : IEquatable<VkSampler>
	{
		public readonly ulong Handle;

		public VkSampler(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkSampler Null => new VkSampler(0);

		public static implicit operator VkSampler(ulong handle) => new VkSampler(handle);
		public static bool operator ==(VkSampler left, VkSampler right) => left.Handle == right.Handle;
		public static bool operator !=(VkSampler left, VkSampler right) => left.Handle != right.Handle;
		public static bool operator ==(VkSampler left, ulong right) => left.Handle == right;
		public static bool operator !=(VkSampler left, ulong right) => left.Handle != right;
		public bool Equals(VkSampler h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkSampler h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
