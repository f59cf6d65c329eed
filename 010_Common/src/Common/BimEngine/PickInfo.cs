using RalsaRo.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// What a ray through the 3D model hit: the element (0 for nothing), the hit point and the
    /// surface normal there.
    /// </summary>
    public class PickInfo
    {
        public int ID { get; set; }
        public Float3 Position { get; set; }
        public Float3 Normal { get; set; }
    }
}
