// Stands in for the enum Vulkan.VkFormat of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public enum VkFormat
	{
		Undefined = 0,
		R8g8b8a8Unorm = 37,
		R16Uint = 74,
		R16g16Unorm = 77,
		R32Uint = 98,
		R32g32Uint = 101,
		R32g32Sfloat = 103,
		R32g32b32Sfloat = 106,
		R32g32b32a32Sfloat = 109,
		D16Unorm = 124,
		D32Sfloat = 126,
		D16UnormS8Uint = 128,
		D24UnormS8Uint = 129,
		D32SfloatS8Uint = 130,
		B8g8r8a8Unorm = 44,
		R8G8B8A8Unorm = R8g8b8a8Unorm,
		R32G32B32Sfloat = R32g32b32Sfloat,
		R32G32B32A32Sfloat = R32g32b32a32Sfloat,
		D16UNorm = D16Unorm,
		D32SFloat = D32Sfloat,
		D16UNormS8UInt = D16UnormS8Uint,
		D24UNormS8UInt = D24UnormS8Uint,
		D32SFloatS8UInt = D32SfloatS8Uint,
	}
}
