// Stands in for the handle Vulkan.VkPhysicalDevice of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkPhysicalDevice : IEquatable<VkPhysicalDevice>
	{
		public readonly IntPtr Handle;

		public VkPhysicalDevice(IntPtr existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkPhysicalDevice Null => new VkPhysicalDevice(IntPtr.Zero);

		public static implicit operator VkPhysicalDevice(IntPtr handle) => new VkPhysicalDevice(handle);
		public static bool operator ==(VkPhysicalDevice left, VkPhysicalDevice right) => left.Handle == right.Handle;
		public static bool operator !=(VkPhysicalDevice left, VkPhysicalDevice right) => left.Handle != right.Handle;
		public static bool operator ==(VkPhysicalDevice left, IntPtr right) => left.Handle == right;
		public static bool operator !=(VkPhysicalDevice left, IntPtr right) => left.Handle != right;
		public bool Equals(VkPhysicalDevice h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkPhysicalDevice h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
