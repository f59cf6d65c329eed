using RalsaRo.Geometry3D;

namespace BimServer.Rendering
{
    /// <summary>
    /// An axis-aligned box around a node, in single precision as the renderers use it.
    /// </summary>
    public class BoundingBox
    {
        public Float3 Min;
        public Float3 Max;

        public BoundingBox(Float3 min, Float3 max)
        {
            Min = new Float3(System.Math.Min(min.X, max.X), System.Math.Min(min.Y, max.Y), System.Math.Min(min.Z, max.Z));
            Max = new Float3(System.Math.Max(min.X, max.X), System.Math.Max(min.Y, max.Y), System.Math.Max(min.Z, max.Z));
        }

        public bool Contains(Float3 p) => p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z;

        public AABB ToAABB() => new AABB(Min.ToDouble3(), Max.ToDouble3());
    }
}
