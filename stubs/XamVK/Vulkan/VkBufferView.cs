// Stands in for the handle Vulkan.VkBufferView of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkBufferView : IEquatable<VkBufferView>
	{
		public readonly ulong Handle;

		public VkBufferView(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkBufferView Null => new VkBufferView(0);

		public static implicit operator VkBufferView(ulong handle) => new VkBufferView(handle);
		public static bool operator ==(VkBufferView left, VkBufferView right) => left.Handle == right.Handle;
		public static bool operator !=(VkBufferView left, VkBufferView right) => left.Handle != right.Handle;
		public static bool operator ==(VkBufferView left, ulong right) => left.Handle == right;
		public static bool operator !=(VkBufferView left, ulong right) => left.Handle != right;
		public bool Equals(VkBufferView h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkBufferView h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
