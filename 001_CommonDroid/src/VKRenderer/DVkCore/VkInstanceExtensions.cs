/*
 * Looks up Vulkan instance-level functions by name. It encodes the name as null-terminated UTF-8
 * on the stack, and the generic form wraps the result as a delegate of type T.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Vulkan;

namespace Common.Droid.VKRenderer.DVkCore
{
    public static class VkInstanceExtensions
    {
        public static unsafe nint GetInstanceProcAddr(this VkInstance instance, string name)
        {
            var byteCount = Encoding.UTF8.GetByteCount(name);

            // The stack buffer lives until the method returns, so it stays valid through the
            // vkGetInstanceProcAddr call.
            var pNameBytes = stackalloc byte[byteCount + 1]; //+1 for null byte

            fixed (char* pName = name)
            {
                Encoding.UTF8.GetBytes(pName, name.Length, pNameBytes, byteCount);
            }

            pNameBytes[byteCount] = 0; //null byte

            return VulkanNative.vkGetInstanceProcAddr(instance, pNameBytes);
        }

        public static T GetInstanceProcAddr<T>(this VkInstance instance, string name)
        {
            var ptr = GetInstanceProcAddr(instance, name);

            // A zero pointer means the name did not resolve, and the method returns default, which
            // is null for delegate types.
            if (ptr == IntPtr.Zero)
                return default;

            return Marshal.GetDelegateForFunctionPointer<T>(ptr);
        }
    }
}
