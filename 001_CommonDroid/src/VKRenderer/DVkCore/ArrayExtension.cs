/*
 * Builds a NativeList of pointers from a list of strings, adding one FixedUtf8String per entry in
 * list order, for passing arrays of Vulkan names.
 */
using System.Collections.Generic;
using Vulkan;

namespace Common.Droid.VKRenderer.DVkCore
{
    public static class ArrayExtension
    {
        public static NativeList<nint> ToNativeList(this List<string> fixedStrings)
        {
            var nativeList = new NativeList<nint>();

            foreach (var str in fixedStrings)
                nativeList.Add(new FixedUtf8String(str));

            return nativeList;
        }
    }
}
