#region Using Directives

using System.Runtime.InteropServices;
using System.Numerics;

#endregion

namespace Common.Droid.VKRenderer
{
    /// <summary>
    /// Utility structs
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DC2PushConstant
    {
        /// <summary>
        /// Project onto device
        /// </summary>
        [FieldOffset(0)] public Matrix4x4 Projection;

        /// <summary>
        /// Dimensions of device
        /// </summary>
        [FieldOffset(64)] public Vector2 TargetDimensions;

        /// <summary>
        /// Where on screen transformations are applied
        /// </summary>
        [FieldOffset(72)] public Vector2 Offset;

        /// <summary>
        /// How much is transformed
        /// </summary>
        [FieldOffset(80)] public float Scale;

        /// <summary>
        /// Scale of drawn glyphs
        /// </summary>
        [FieldOffset(84)] public float GlyphScale;
        
        /// <summary>
        /// How many vertices the quad should have, 4 is just a regular quad,
        /// anything above that and it becomes a circle.
        /// </summary>
        [FieldOffset(88)] public uint QuadVertexCount;

        /// <summary>
        /// An int rather than a bool, so it takes 4 bytes matching a shader int; presumably nonzero
        /// means true.
        /// </summary>
        [FieldOffset(92)] public int HasTransparency;

        /// <summary>
        /// Adding up the offsets gives 92 + 4 = 96 bytes, which is within the 128-byte minimum
        /// push-constant size.
        /// </summary>
        public static uint Size => (uint)Marshal.SizeOf(typeof(DC2PushConstant));
    }
}
