// Stands in for Vulkan.Android.ANativeWindow, the opaque native window type of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan.Android
{
	/// <summary>Opaque: only pointers to it are passed around.</summary>
	public struct ANativeWindow
	{
	}
}
