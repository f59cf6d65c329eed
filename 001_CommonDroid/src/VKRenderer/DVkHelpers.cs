/*
 * Push-constant structs with explicit byte offsets that set their memory layout. Size reports the
 * marshalled byte count with Marshal.SizeOf, to use when pushing them.
 */
using System.Runtime.InteropServices;
using System.Numerics;
using Common.Droid.VKRenderer.DVkCore;

namespace Common.Droid.VKRenderer;
#nullable enable
#region Structs
[StructLayout(LayoutKind.Explicit)]
public struct ColoredMeshPushConstantVert
{
    [FieldOffset(0)] 
    public Matrix3X4 Transform;
    [FieldOffset(48)] 
    public Vector2 ClipSize;
    [FieldOffset(56)] 
    public Vector2 Padding;
    public static uint Size => (uint)Marshal.SizeOf<ColoredMeshPushConstantVert>();
}

[StructLayout(LayoutKind.Explicit)]
public struct ColoredMeshPushConstantFrag
{
    /// <summary>
    /// Each Vector4 takes 16 bytes, so the offsets step by 16.
    /// </summary>
    [FieldOffset(0)] public Vector4 Color;
    [FieldOffset(16)] public Vector4 BorderColor;
    [FieldOffset(32)] public Vector2 texSize;
    public static uint Size => (uint)Marshal.SizeOf<ColoredMeshPushConstantFrag>();
}
#endregion
