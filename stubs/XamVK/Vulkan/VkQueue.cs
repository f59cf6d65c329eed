// Stands in for the handle Vulkan.VkQueue of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkQueue : IEquatable<VkQueue>
	{
		public readonly IntPtr Handle;

		public VkQueue(IntPtr existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkQueue Null => new VkQueue(IntPtr.Zero);

		public static implicit operator VkQueue(IntPtr handle) => new VkQueue(handle);
		public static bool operator ==(VkQueue left, VkQueue right) => left.Handle == right.Handle;
		public static bool operator !=(VkQueue left, VkQueue right) => left.Handle != right.Handle;
		public static bool operator ==(VkQueue left, IntPtr right) => left.Handle == right;
		public static bool operator !=(VkQueue left, IntPtr right) => left.Handle != right;
		public bool Equals(VkQueue h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkQueue h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
