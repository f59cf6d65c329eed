// Stands in for the struct Vulkan.Android.VkAndroidSurfaceCreateInfoKHR of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan.Android
{
	public unsafe partial struct VkAndroidSurfaceCreateInfoKHR
	{
		public VkStructureType sType;
		public void* pNext;
		public uint flags;
		public ANativeWindow* window;
	}
}
