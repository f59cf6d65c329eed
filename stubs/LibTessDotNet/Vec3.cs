// Stands in for LibTessDotNet's Vec3: a vertex position (the tessellation works in the XY plane).
namespace LibTessDotNet
{
    public struct Vec3
    {
        public static readonly Vec3 Zero = new Vec3();

        public float X, Y, Z;

        public Vec3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }
}
