// Stands in for the handle Vulkan.VkDevice of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkDevice : IEquatable<VkDevice>
	{
		public readonly IntPtr Handle;

		public VkDevice(IntPtr existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkDevice Null => new VkDevice(IntPtr.Zero);

		public static implicit operator VkDevice(IntPtr handle) => new VkDevice(handle);
		public static bool operator ==(VkDevice left, VkDevice right) => left.Handle == right.Handle;
		public static bool operator !=(VkDevice left, VkDevice right) => left.Handle != right.Handle;
		public static bool operator ==(VkDevice left, IntPtr right) => left.Handle == right;
		public static bool operator !=(VkDevice left, IntPtr right) => left.Handle != right;
		public bool Equals(VkDevice h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkDevice h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
