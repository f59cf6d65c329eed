// Stands in for the handle Vulkan.VkDeviceMemory of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkDeviceMemory : IEquatable<VkDeviceMemory>
	{
		public readonly ulong Handle;

		public VkDeviceMemory(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkDeviceMemory Null => new VkDeviceMemory(0);

		public static implicit operator VkDeviceMemory(ulong handle) => new VkDeviceMemory(handle);
		public static bool operator ==(VkDeviceMemory left, VkDeviceMemory right) => left.Handle == right.Handle;
		public static bool operator !=(VkDeviceMemory left, VkDeviceMemory right) => left.Handle != right.Handle;
		public static bool operator ==(VkDeviceMemory left, ulong right) => left.Handle == right;
		public static bool operator !=(VkDeviceMemory left, ulong right) => left.Handle != right;
		public bool Equals(VkDeviceMemory h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkDeviceMemory h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
