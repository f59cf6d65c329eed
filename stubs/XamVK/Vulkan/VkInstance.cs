// Stands in for the handle Vulkan.VkInstance of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkInstance : IEquatable<VkInstance>
	{
		public readonly IntPtr Handle;

		public VkInstance(IntPtr existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkInstance Null => new VkInstance(IntPtr.Zero);

		public static implicit operator VkInstance(IntPtr handle) => new VkInstance(handle);
		public static bool operator ==(VkInstance left, VkInstance right) => left.Handle == right.Handle;
		public static bool operator !=(VkInstance left, VkInstance right) => left.Handle != right.Handle;
		public static bool operator ==(VkInstance left, IntPtr right) => left.Handle == right;
		public static bool operator !=(VkInstance left, IntPtr right) => left.Handle != right;
		public bool Equals(VkInstance h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkInstance h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
