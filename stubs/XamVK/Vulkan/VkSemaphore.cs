// Stands in for the handle Vulkan.VkSemaphore of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkSemaphore : IEquatable<VkSemaphore>
	{
		public readonly ulong Handle;

		public VkSemaphore(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkSemaphore Null => new VkSemaphore(0);

		public static implicit operator VkSemaphore(ulong handle) => new VkSemaphore(handle);
		public static bool operator ==(VkSemaphore left, VkSemaphore right) => left.Handle == right.Handle;
		public static bool operator !=(VkSemaphore left, VkSemaphore right) => left.Handle != right.Handle;
		public static bool operator ==(VkSemaphore left, ulong right) => left.Handle == right;
		public static bool operator !=(VkSemaphore left, ulong right) => left.Handle != right;
		public bool Equals(VkSemaphore h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkSemaphore h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
