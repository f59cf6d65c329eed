using RalsaRo.Geometry3D;

namespace BimServer.Rendering
{
    /// <summary>
    /// A sphere around a node, for quick distance estimates.
    /// </summary>
    public struct BoundingSphere
    {
        public Float3 Center;
        public float Radius;

        public BoundingSphere(Float3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }
}
