// Stands in for the handle Vulkan.VkDebugReportCallbackEXT of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkDebugReportCallbackEXT : IEquatable<VkDebugReportCallbackEXT>
	{
		public readonly ulong Handle;

		public VkDebugReportCallbackEXT(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkDebugReportCallbackEXT Null => new VkDebugReportCallbackEXT(0);

		public static implicit operator VkDebugReportCallbackEXT(ulong handle) => new VkDebugReportCallbackEXT(handle);
		public static bool operator ==(VkDebugReportCallbackEXT left, VkDebugReportCallbackEXT right) => left.Handle == right.Handle;
		public static bool operator !=(VkDebugReportCallbackEXT left, VkDebugReportCallbackEXT right) => left.Handle != right.Handle;
		public static bool operator ==(VkDebugReportCallbackEXT left, ulong right) => left.Handle == right;
		public static bool operator !=(VkDebugReportCallbackEXT left, ulong right) => left.Handle != right;
		public bool Equals(VkDebugReportCallbackEXT h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkDebugReportCallbackEXT h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
