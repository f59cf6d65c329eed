// Stands in for the handle Vulkan.VkSwapchainKHR of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkSwapchainKHR : IEquatable<VkSwapchainKHR>
	{
		public readonly ulong Handle;

		public VkSwapchainKHR(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkSwapchainKHR Null => new VkSwapchainKHR(0);

		public static implicit operator VkSwapchainKHR(ulong handle) => new VkSwapchainKHR(handle);
		public static bool operator ==(VkSwapchainKHR left, VkSwapchainKHR right) => left.Handle == right.Handle;
		public static bool operator !=(VkSwapchainKHR left, VkSwapchainKHR right) => left.Handle != right.Handle;
		public static bool operator ==(VkSwapchainKHR left, ulong right) => left.Handle == right;
		public static bool operator !=(VkSwapchainKHR left, ulong right) => left.Handle != right;
		public bool Equals(VkSwapchainKHR h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkSwapchainKHR h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
