using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Helpers the renderers use to hand lists of plain values to the GPU.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// The list's values as raw bytes, in memory order (e.g. 4 bytes per float).
    /// </summary>
    public static byte[] ToByteArray<T>(this List<T> list) where T : unmanaged
    {
        return MemoryMarshal.AsBytes(CollectionsMarshal.AsSpan(list)).ToArray();
    }
}
