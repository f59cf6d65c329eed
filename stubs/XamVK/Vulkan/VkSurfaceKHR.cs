// Stands in for the handle Vulkan.VkSurfaceKHR of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkSurfaceKHR : IEquatable<VkSurfaceKHR>
	{
		public readonly ulong Handle;

		public VkSurfaceKHR(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkSurfaceKHR Null => new VkSurfaceKHR(0);

		public static implicit operator VkSurfaceKHR(ulong handle) => new VkSurfaceKHR(handle);
		public static bool operator ==(VkSurfaceKHR left, VkSurfaceKHR right) => left.Handle == right.Handle;
		public static bool operator !=(VkSurfaceKHR left, VkSurfaceKHR right) => left.Handle != right.Handle;
		public static bool operator ==(VkSurfaceKHR left, ulong right) => left.Handle == right;
		public static bool operator !=(VkSurfaceKHR left, ulong right) => left.Handle != right;
		public bool Equals(VkSurfaceKHR h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkSurfaceKHR h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
